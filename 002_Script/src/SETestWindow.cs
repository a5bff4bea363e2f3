/*
 * A debug window for previewing sound effects. Start loads and sorts every sound effect id. The
 * window then lets you pick an id with a slider, edit its volume as a percentage, and play it.
 * When you move to another id, the volume you edited is written back to the table for the previous
 * one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class SETestWindow : MonoBehaviour {
  private string seId_ = string.Empty;
  private int seVolume_ = 100;
  private int seIndex_ = 0;
  private Rect windowRect_ = new Rect(64f, 64f, 216f, 160f);
  private List<string> seIdList_ = new List<string>();

  public static int count_g = 0;

  private static readonly string seNameFormat_g = "se{0:D3}";

  private void Update() {

  }

  private void OnGUI() {
    // Window id 0; onDraw draws the window's contents on each GUI pass.
    windowRect_ = GUILayout.Window(0, windowRect_, onDraw, "SE Test!");
  }

  void Start() {
    SoundEffectTableAccessor accessor = Singleton<SoundEffectTableAccessor>.Instance;
    string[] keys = accessor.Keys;
    foreach (string key in keys) {
      seIdList_.Add(key);
    }
    // Sorting makes the slider walk the ids in string order.
    seIdList_.Sort();
    seId_ = seIdList_[seIndex_];
    // Volumes are stored as 0 to 1 and shown as whole percentages.
    seVolume_ = (int)(accessor.getVolume(seId_) * 100f);
  }

  private void onDraw(int id) {
    SoundEffectTableAccessor accessor = Singleton<SoundEffectTableAccessor>.Instance;
    if (null == accessor) {
      return;
    }

    int seNumber = seIdList_.Count;
    bool isPlay = false;
    seId_ = seIdList_[seIndex_];
    string seName = accessor.getFileName(seId_).Replace("\n", string.Empty);
    GUILayout.Label("Id  : " + seId_);
    GUILayout.Label("name: " + seName);
    int pre = seIndex_;
    // The slider's float is truncated to an index from 0 to seNumber - 1.
    seIndex_ = (int)GUILayout.HorizontalSlider((float)seIndex_, 0f, seNumber - 1);
    if (seIndex_ != pre) {
      // Writes the edited volume back for the old id before switching to the new one.
      accessor.setVolume(seId_, seVolume_ * 0.01f);
      seId_ = seIdList_[seIndex_];
      // Adding 0.5 rounds to the nearest percent instead of truncating.
      seVolume_ = (int)(accessor.getVolume(seId_) * 100f + 0.5f);
    }
    GUILayout.Label("volume: " + seVolume_ + "%");
    seVolume_ = (int)GUILayout.HorizontalSlider((float)seVolume_, 0f, 100f);

    if (GUILayout.Button("play") || isPlay) {
      AudioClip audioClip = SceneResources.load<AudioClip>(seName);
      if (null != audioClip) {
        ServiceLocator<SoundPlayer>.Instance.sePlay(audioClip, seVolume_ * 0.01f, false);
      }
    }
  }

  public static int focusedWindow {
    get {
      BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.NonPublic;
      // Reads GUI's non-public static "focusedWindow" field by reflection, and gives 0 if the
      // field isn't found.
      FieldInfo field = typeof(GUI).GetField("focusedWindow", bindingFlags);
      return (null != field) ? (int)field.GetValue(null) : 0;
    }
  }
}
