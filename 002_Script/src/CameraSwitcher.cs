/*
 * Keeps named groups of camera GameObjects and enables one group at a time. switching disables
 * every camera in the current group, enables those in the named group, and records that name as
 * current. Unknown names are ignored, so switching to one only turns the current group off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraSwitcher : MonoBehaviour {
    //-------------------------
    Hashtable cameraGroup_ = new Hashtable();
    string currentGroup_ = string.Empty;

    //-------------------------
    void changeStatus(string name, bool isActive)
    {
        if (cameraGroup_.ContainsKey(name) == false) {
            return;
        }

        ArrayList cameras = (ArrayList)cameraGroup_[name];
        // Destroyed entries are skipped; camera.camera is the legacy accessor for the Camera
        // component.
        foreach (GameObject camera in cameras) {
            if (null != camera) {
                camera.camera.enabled = isActive;
            }
        }
    }

    //-------------------------
    public void switching(string name)
    {
        changeStatus(currentGroup_, false);
        changeStatus(name, true);

        currentGroup_ = name;
    }

    //-------------------------
    public bool add(string name, ref ArrayList cameras)
    {
        // The ArrayList is stored by reference, so later changes to it by the caller change the
        // group.
        if (cameraGroup_.ContainsKey(name)) {
            Debug.Log("error: already registered");
            return false;
        }
        else {
            cameraGroup_.Add(name, cameras);
        }
        return true;
    }

    //-------------------------
    public void remove(string name)
    {
        if (cameraGroup_.ContainsKey(name) == false) {
            Debug.Log("error: name not found:" + name);
            return;
        }

        // Only the registration is removed; the cameras' enabled state is left unchanged.
        cameraGroup_.Remove(name);
    }
}
