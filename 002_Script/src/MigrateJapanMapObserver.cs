/*
 * Turns color-map messages from a login map into pulsing highlight sprites for regions, and
 * records when one is chosen. handler forwards every message to curHandler, which starts as
 * handler_selecting and switches to handler_decided on "decidecolor". A "hitcolor" builds a sprite
 * and stores a SelectTask in tasks under the region key, and an "unfocuscolor" marks that task
 * finished. Update steps every task once per frame and drops each one whose update returns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MigrateJapanMapObserver : LoginObserver
{
    // nested class
    private delegate void Handler(string msg, int v0, int v1, int v2, Hashtable hash);

    /// <summary>
    /// Per-frame job polled by Update; returning true from update tells the owner to drop it, and
    /// the base version finishes on its first call.
    /// </summary>
    private class Task
    {
        //--- fields ---

        protected bool bFinish;

        //--- construction ---
        public Task(){}

        //--- functions ---
        public virtual bool update() {setFinish();  return bFinish; }
        public void setFinish() { bFinish = true; }
    };


    private class SelectTask : Task
    {
        //--- fields ---

        private GameObject regionSelect;
        private int left;
        private int top;

        private float t = 0;
        private float elapsed = 0.1f;
        private float maxAlpha = 0.5f;
        
        private Material material;

        //--- construction ---
        public SelectTask(GameObject regionSelect, int left, int top)
        {
            this.regionSelect = regionSelect;
            if (regionSelect)
            {
                Vector3 pos = regionSelect.transform.position;
                pos.x = left;
                pos.y = top;
                regionSelect.transform.position = pos;

                material = regionSelect.renderer.material;
                material.color = new Color(1, 1, 1, 0);
            }
        }

        public override bool update()
        {
            // alpha
            float cycleTime = 8;
            // a swings from 0 to 1 and back with a period of 2π/8, about 0.79 s, reaching 1 at t ≈
            // 0.39 s.
            float a = (1 - Mathf.Cos(t * cycleTime)) / 2;

            // scale
            float scale = 1.0f + 0.1f * a;

            if (elapsed < 0)
            {
                elapsed = 0;
            }

            Color color = material.color;
            // Alpha and scale move against each other: a = 0 gives alpha 0.5 at scale 1.0, and a =
            // 1 gives alpha 0 at scale 1.1.
            color.a = maxAlpha * (1 - a * a);
            material.color = color;

            regionSelect.transform.localScale = new Vector3(scale, scale, 1);

            // After setFinish the sprite is destroyed during this update, which also returns true
            // so Update removes the task.
            if (bFinish && regionSelect != null)
            {
                GameObject.Destroy(regionSelect);
                regionSelect = null;
            }
            
            elapsed -= Time.deltaTime;
            t += Time.deltaTime;

            return bFinish;
        }
    }

    //--- fields ---

    private LoginColorMapAccessor accessor;
    private Handler curHandler;
    private bool bDecided = false;

    private static Dictionary<string, int> chy; 

    private Dictionary<string, Task> tasks = new Dictionary<string,Task>();

    private MigrateEnv migrateEnv;

    //--- methods ---
    public bool isDecided()
    {
        return bDecided;
    }

    //--- Unity methods ---

    void Start()
    {
        accessor = new LoginColorMapAccessor();
        curHandler = this.handler_selecting;

        migrateEnv = GameObject.Find("MigrateEnv").GetComponent<MigrateEnv>();
    }

    void Update()
    {
        // Keys are removed after the loop because a Dictionary cannot change while it is being
        // enumerated.
        List<string> exeRemove = new List<string>();

        foreach(KeyValuePair<string, Task> element in tasks)
        {
            if (element.Value.update())
            {
                exeRemove.Add(element.Key);
            }
        }

        foreach(string key in exeRemove)
        {
            tasks.Remove(key);
        }
    }

    //--- handler ---

    private int getInt(Hashtable hash, string name)
    {
        // A missing name reads as 0; a present value must be a boxed int or the cast throws.
        return hash.ContainsKey(name) ? (int)hash[name] : 0;
    }

    public override void handler(string msg, int v0, int v1, int v2, Hashtable hash)
    {
        // curHandler and accessor are assigned in Start, so messages must not arrive before Start
        // has run.
        curHandler(msg,v0,v1,v2,hash);
    }

    public void handler_selecting(string msg, int v0, int v1, int v2, Hashtable hash)
    {
        // キーの作成
        string key = accessor.createKey(v0,v1,v2);

        // アクティブではない国
        if (key == string.Empty)
        {
            return;
        }

        // 対象国を絞る
        {
            // Regions that migrateEnv does not allow never highlight and never get decided.
            if (!migrateEnv.isAllow(accessor.getKey(key)))
            {
                return;
            }
        }

        // switch message
        switch (msg)
        {
        case "hitcolor":
            onCursor(key, getInt(hash, "region_left"), getInt(hash,"region_top"), hash);
            break;
        case "unfocuscolor":
            onUnfocus(key, getInt(hash, "region_left"), getInt(hash,"region_top"));
            break;
        case "decidecolor":
            // From now on handler_decided ignores every message, so open highlight tasks are no
            // longer finished by unfocuscolor.
            curHandler = this.handler_decided;
            this.bDecided = true;
            break;
        }
    }

    public void handler_decided(string msg, int v0, int v1, int v2, Hashtable hash)
    {
        bDecided = true;
    }

    private void onCursor(string key, int left, int top, Hashtable hash)
    {
        LoginDebug.Log("Catch the message 'hitcolor' !  [" + key + "], (rl,rt) = (" + left + ", " + top +")",1);

        int number = accessor.getNumber(key);
        // The number is zero-padded to three digits, e.g. 7 gives ui7_050_007_1; if that texture
        // is missing, no sprite or task is made.
        string textureName = string.Format("ui7_050_{0:000}_1", number);
        Texture2D texture = SceneResources.load<Texture2D>(textureName);
        if (texture == null)
        {
            LoginDebug.LogWarning("texture " + textureName + " is not contain in loginAssets.");
            return;
        }

        Material material = SceneResources.load<Material>("LoginCountrySelectMaterial");
        material.mainTexture = texture;

        GameObject regionSelect = new GameObject(key);
        regionSelect.AddComponent<SimpleSprite>();
        SimpleSprite regionSpr = regionSelect.GetComponent<SimpleSprite>();
        regionSpr.SetTexture(texture);
        regionSpr.Setup(texture.width, texture.height, new Vector2(0, texture.height), new Vector2(texture.width, texture.height), material);
        // UVs are inset one texel on each side: a 200-pixel-wide texture samples from 0.005 across
        // a width of 0.99.
        regionSpr.SetUVs(new Rect(1 / (float)texture.width, 1 / (float)texture.height, 1 - 2 / (float)texture.width, 1 - 2 / (float)texture.height));
        regionSelect.transform.parent = this.transform;

        int world_x = getInt(hash, "world_x");
        int world_y = getInt(hash, "world_y");
        int src_width = getInt(hash, "src_width");
        int src_height = getInt(hash, "src_height");

        // top is subtracted, so it counts downward while world y counts upward, and integer
        // division drops odd halves. Example: world (0,0), source 1000x800, left 100, top 50,
        // texture 200x100 gives x = -500 + 100 + 100 = -300 and y = 400 - 50 - 50 = 300.
        SelectTask task = new SelectTask(regionSelect, world_x - src_width / 2 + left + texture.width / 2, world_y + src_height / 2 - top - texture.height / 2);

        tasks.Add(key, task);
    }

    private void onUnfocus(string key, int left, int top)
    {
        LoginDebug.Log("Catch the message 'unfocuscolor' ! [" + key + "]",1);

        // A region with no task, such as one whose texture was missing, is ignored.
        if (tasks.ContainsKey(key))
        {
            Task task = tasks[key];
            task.setFinish();
        }
    }
}
