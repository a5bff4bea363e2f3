/*
 * Adds no members and takes all its behavior from HTMLCore.
 */
using UnityEngine;


public class HTMLBbsMediator : HTMLCore {
}
