/*
 * Keeps named groups of GameObjects, each holding models keyed by an id that is unique within its
 * group. setLoopModel registers a model (creating the group if needed), and delLoopModel and
 * delGroup destroy registered models. All remaining models are destroyed when this component is
 * destroyed. Toggling dump_ in the inspector logs every group/id and object name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


// setLoopModel GameObject type(group) idInGroup
// delLoopModel type(group) idInGroup
public class BattleLoopManager : MonoBehaviour
{
    public class GameObjectGroup
    {
        /// <summary>
        /// Maps an id to the registered object. Removing an entry through del or delAll also
        /// destroys the object.
        /// </summary>
        private Dictionary<string, GameObject> modelNames = new Dictionary<string, GameObject>();

        public GameObjectGroup()
        {

        }

        // false - ID既存
        // true  - 追加成功
        public bool add(GameObject model, string id)
        {
            // A duplicate id is rejected and the existing object is kept. The new model is neither
            // stored nor destroyed.
            if (modelNames.ContainsKey(id))
            {
                return false;
            }
            modelNames.Add(id, model);
            return true;
        }

        public void del(string id)
        {
            if (!modelNames.ContainsKey(id))
            {
                return;
            }

            GameObject model = modelNames[id];
            // Unity's Destroy takes effect at the end of the frame, but the id is freed at once
            // and can be reused immediately.
            GameObject.Destroy(model);
            modelNames.Remove(id);
        }

        public void delAll()
        {
            foreach (KeyValuePair<string, GameObject> kvp in modelNames)
            {
                GameObject.Destroy(kvp.Value);
            }
            // The dictionary is cleared after the loop because it cannot be changed while foreach
            // is enumerating it.
            modelNames.Clear();
        }

        public void dump(string headerName)
        {
            foreach (KeyValuePair<string, GameObject> kvp in modelNames)
            {
                BattleDebug.Log(headerName + kvp.Key + ": " + kvp.Value.name);
            }
        }
    }

    public enum Type
    {
        GAMEOJECT,
        SE
    }

    public bool dump_;

    private bool preDump;

    private Dictionary<string, GameObjectGroup> gameObjects = new Dictionary<string, GameObjectGroup>();

    /// <summary>
    /// Runs when the component is destroyed, so the grouped objects are destroyed with it.
    /// </summary>
    void OnDestroy()
    {
        foreach (KeyValuePair<string, GameObjectGroup> group in this.gameObjects)
        {
            group.Value.delAll();
        }
    }

    void Update()
    {
        // A dump is written on every change of dump_, whether it is switched on or off.
        if (this.dump_ != this.preDump)
        {
            this.dump();
        }
        this.preDump = this.dump_;

    }

    public bool setLoopModel(GameObject model, string groupName, string idInGroup)
    {
        if (this.gameObjects.ContainsKey(groupName))
        {
            GameObjectGroup group = this.gameObjects[groupName];
            return group.add(model, idInGroup);
        }

        // A new group always accepts its first model, so this path returns true.
        GameObjectGroup newGroup = new GameObjectGroup();
        newGroup.add(model, idInGroup);
        this.gameObjects.Add(groupName, newGroup);

        return true;
    }

    public void delLoopModel(string groupName, string idInGroup)
    {
        if (this.gameObjects.ContainsKey(groupName))
        {
            GameObjectGroup group = this.gameObjects[groupName];
            group.del(idInGroup);
        }
    }

    public void delGroup(string groupName)
    {
        if (this.gameObjects.ContainsKey(groupName))
        {
            GameObjectGroup group = this.gameObjects[groupName];
            // Destroys the group's objects but keeps the now-empty group registered.
            group.delAll();
        }
    }

    public void dump()
    {
        BattleDebug.LogWarning("**** BattleLoopManager Dump ****");
        foreach (KeyValuePair<string, GameObjectGroup> kvp in gameObjects)
        {
            kvp.Value.dump(kvp.Key + "/");
        }
        BattleDebug.LogWarning("**** BattleLoopManager Dump End ****");
    }
}
