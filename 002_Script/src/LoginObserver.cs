/*
 * Base for login page components; the virtual handler receives UI messages and does nothing by
 * default.
 */
using UnityEngine;
using System.Collections;

public class LoginObserver : MonoBehaviour
{
	void Start()
	{}

	void Update()
	{}

	public virtual void handler( string msg ,int v0, int v1, int v2, Hashtable hash ) {}
}
