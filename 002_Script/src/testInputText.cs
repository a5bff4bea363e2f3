/*
 * Draws an editable IMGUI text field on each GUI pass and keeps the returned text between frames.
 */
using UnityEngine;
using System;

public class testInputText : MonoBehaviour {
	String text = "hoge";

	void OnGUI() {
		// テキストフィールドを表示
		Rect rect = new Rect (10, 100, 400, 30);
		text = GUI.TextField (rect, text, 8); // 第3引数は最大長
	}
}
