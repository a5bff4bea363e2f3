/*
 * Turns the battle log's msg_initialize message into the intro's ordered clips. Each clip pairs
 * animation names with BattleTask objects that act on the scene when the clip plays. After that,
 * the shared message iterator passes to the creator for the following message. create appends
 * start, skip-button, talk, voice, pending and end clips, and inserts the TaishoOut clip before
 * any friend or round stage. The nested tasks share scene state through objects found by name:
 * DefaultTextureStore registers fallback textures that InitTextureLoadingRequest requests,
 * RightOfUseManager ids decide whether a late texture may still be applied, and the end clip
 * deletes the icons BonusIcon creates, by their names.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Each create call builds its clips from scratch. The only state kept at class level is the static
/// voice_callback, which every instance shares.
/// </summary>
public class BattleEventList_Intro : BattleEventListBase
{
    // テクスチャのデフォルト値保存
    class DefaultTextureStore : BattleTask
    {
        public DefaultTextureStore() : base("DefaultTextureStore")
        {
        }

        /// <summary>
        /// Registers two fallback textures with BattleTextureManager under default names. The first
        /// is whatever texture chara_L_001's material holds right now, under the key built from
        /// "_3_01". The second is a card image loaded from SceneResources, under the key built from
        /// "_1_03". addIntroStart adds this task before InitTextureLoadingRequest, whose card loop
        /// requests the "_1_03" default name for slots without a valid character, so that name must
        /// already be registered.
        /// </summary>
        protected override bool innerExecute()
        {
            BattleDebug.drawLog("Texture Loading Request", 0.4f);

            GameObject tme = GameObject.Find("BattleTextureManager");
            BattleTextureManager textureManager = (tme != null) ? tme.GetComponent<BattleTextureManager>() : null;
            if (textureManager == null)
            {
                // Without a texture manager there is nowhere to register, and the task reports
                // completion anyway.
                return true;
            }

            // 画像系デフォルト値保存
            GameObject obj_chara_001_L = GameObject.Find("chara_L_001");
            if (obj_chara_001_L == null)
            {
                // This return happens before either addTexture call, so no partial registration is
                // left behind when the character object is not in the scene yet.
                return false;
            }
            // Reads the material's current texture before any request has replaced it; once
            // InitTextureLoadingRequest's callback assigns the requested character texture, this
            // original is no longer on the material.
            Texture default_attacker_texture = obj_chara_001_L.renderer.material.mainTexture;
            textureManager.addTexture(BattleFixedTables.getDefaultTextureName("_3_01"), default_attacker_texture);
            Texture default_attacker_card_texture = SceneResources.load<Texture>("card_image_enpty_001");
            textureManager.addTexture(BattleFixedTables.getDefaultTextureName("_1_03"), default_attacker_card_texture);

            return true;
        }
    }

    // テクスチャリクエスト初期化
    public class InitTextureLoadingRequest : BattleTask
    {
        /// <summary>
        /// Set from info.isBoss. In boss battles the defender card loop is skipped and the quest
        /// background may be requested.
        /// </summary>
        private bool bBoss;
        /// <summary>
        /// Supplies the per-side reincarnation and character-validity checks. The texture callbacks
        /// run later but use only ids and objects captured at request time, not this manager.
        /// </summary>
        private BattleLogManager logManager;

        public InitTextureLoadingRequest(bool isBoss, BattleLogManager logManager) : base("InitTextureLoadingRequest")
        {
            this.bBoss = isBoss;
            this.logManager = logManager;
        }

        // テクスチャ更新
        private void dropAttacher(string objName, Texture tex, int useOfRightId)
        {
            // Queues an Attacher on BattleEnvironment's task list so objName gets tex on a later
            // pass, still subject to the right-of-use check with the id captured at request time.
            // The texture callbacks call this for the talk object whenever the direct assignment
            // does not happen. That covers both a talk object that was missing when the request
            // was made and one whose id was below the current one; in the second case the Attacher
            // re-checks and will not assign either. Expects a BattleEnvironment object in the
            // scene.
            GameObject env = GameObject.Find("BattleEnvironment");
            var environment = env.GetComponent<BattleEnvironment>();
            var attacher = new Attacher();
            attacher.objName = objName;
            attacher.tex = tex;
            attacher.useOfRightId = useOfRightId;
            environment.addTask(attacher);
        }

        // マテリアル更新
        public class Attacher : BattleTask
        {
            /// <summary>
            /// Can be set directly by whoever creates the Attacher; dropAttacher sets only objName,
            /// so the lookup by name below is the path it relies on.
            /// </summary>
            public GameObject obj;
            public Texture tex;
            public string objName = String.Empty;
            public int useOfRightId;

            public Attacher() : base("Attacher")
            {
            }

            /// <summary>
            /// Deferred form of the conditional texture assignment used by the request callbacks.
            /// The target is looked up by objName on each call until found, then cached in obj, and
            /// calls return false while it does not exist. Without a RightOfUseManager the task
            /// completes and assigns nothing.
            /// </summary>
            protected override bool innerExecute()
            {
                if (obj == null)
                {
                    obj = GameObject.Find(objName);

                    if (obj == null)
                    {
                        return false;
                    }
                }
                GameObject rrme = GameObject.Find("RightOfUseManager");
                if (rrme != null)
                {
                    var rrm = rrme.GetComponent<BattleRightOfUseManager>();
                    // Same rule as in the callbacks: the texture is applied only if this request's
                    // id is at least the manager's current id for the object's name, so a holder
                    // whose id has fallen behind cannot overwrite. Example: id 2 against current
                    // id 3 skips the assignment; 3 against 3 assigns.
                    if (useOfRightId >= rrm.getCurrentId(obj.name))
                    {
                        obj.renderer.material.mainTexture = tex;
                    }
                }
                return true;
            }
        }

        // 使用権設定
        int moveRightOfUse(string name)
        {
            // Returns a right-of-use id for the named object from BattleRightOfUseManager,
            // creating the manager's GameObject and component on first use. It returns -1 only if
            // the component cannot be found. The callers capture this id and later compare it with
            // getCurrentId for the same name.
            GameObject rme = GameObject.Find("RightOfUseManager");
            if (rme == null)
            {
                rme = new GameObject("RightOfUseManager");
                rme.AddComponent<BattleRightOfUseManager>();
            }
            var rm = rme.GetComponent<BattleRightOfUseManager>();
            if (rm != null)
            {
                return rm.getRightOfUse(name);
            }
            return -1;
        }

        // メインリクエスト関数
        protected override bool innerExecute()
        {
            // Sets up the intro scene in one call and issues asynchronous texture requests whose
            // callbacks apply textures when they arrive. It handles reincarnation effect
            // visibility on both sides, the character and talk textures per side, and up to five
            // card images per side, with their shadow and name objects rescaled and placed. In
            // boss battles during a playing quest it also requests the quest background. Every
            // path returns true; with no texture manager it returns before touching the scene.
            BattleDebug.drawLog("Texture Loading Request", 0.4f);

            GameObject tme = GameObject.Find("BattleTextureManager");
            BattleTextureManager textureManager = (tme != null) ? tme.GetComponent<BattleTextureManager>() : null;
            if (textureManager == null)
            {
                return true;
            }

            // 攻撃側無敵アイコン
            GameObject obj_Reincar_L = GameObject.Find("Reincar_eff_L");
            if (null != obj_Reincar_L)
            {
                // Side 0 with index 4, the same index used for the attacker's character texture
                // below. The effect object's own renderer and all child renderers are switched
                // together, so the whole effect shows or hides as one.
                if (logManager.isReincarnationCharacter(0, 4))
                {
                    Renderer r = obj_Reincar_L.GetComponent<Renderer>();
                    if (null != r) r.enabled = true;
                    Renderer[] childR = obj_Reincar_L.GetComponentsInChildren<Renderer>();
                    for (int i = 0; i < childR.Length; i++) childR[i].enabled = true;
                }
                else
                {
                    Renderer r = obj_Reincar_L.GetComponent<Renderer>();
                    if (null != r) r.enabled = false;
                    Renderer[] childR = obj_Reincar_L.GetComponentsInChildren<Renderer>();
                    for (int i = 0; i < childR.Length; i++) childR[i].enabled = false;
                }
            }

            // 攻撃側
            GameObject obj_L = GameObject.Find("chara_L_001");
            GameObject obj_Talk_L = GameObject.Find("chara_L_Talk_001");
            // Ids are taken now, when the request is made, so that when the texture arrives the
            // callback can tell whether a newer holder has taken the same object in the meantime.
            int id_atk = moveRightOfUse("chara_L_001");     // 攻撃側画像
            int id_atk_talk = moveRightOfUse("chara_L_Talk_001");   // 攻撃側会話画像
            textureManager.requestTexture(BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, 4, "_3_01"),
                (Texture tex) =>
                {
                    // The same texture goes to both the main and the talk character objects. The
                    // main object is skipped if it was missing at request time or its id is stale.
                    // The talk object, in either of those cases, goes through dropAttacher, which
                    // searches by name again later. If RightOfUseManager no longer exists, neither
                    // object is touched.
                    GameObject rrme = GameObject.Find("RightOfUseManager");
                    if (rrme != null)
                    {
                        var rrm = rrme.GetComponent<BattleRightOfUseManager>();
                        if (obj_L != null && id_atk >= rrm.getCurrentId(obj_L.name))
                        {
                            obj_L.renderer.material.mainTexture = tex;
                        }
                        if (obj_Talk_L != null && id_atk_talk >= rrm.getCurrentId(obj_Talk_L.name))
                        {
                            obj_Talk_L.renderer.material.mainTexture = tex;
                        }
                        else
                        {
                            dropAttacher("chara_L_Talk_001", tex, id_atk_talk);
                        }
                    }
                    return;
                });


            // 防御側無敵アイコン
            GameObject obj_Reincar_R = GameObject.Find("Reincar_eff_R");
            if (null != obj_Reincar_R)
            {
                // Mirror of the attacker block, using side 1 and the R-side effect object.
                if (logManager.isReincarnationCharacter(1, 4))
                {
                    Renderer r = obj_Reincar_R.GetComponent<Renderer>();
                    if (null != r) r.enabled = true;
                    Renderer[] childR = obj_Reincar_R.GetComponentsInChildren<Renderer>();
                    for (int i = 0; i < childR.Length; i++) childR[i].enabled = true;
                }
                else
                {
                    Renderer r = obj_Reincar_R.GetComponent<Renderer>();
                    if (null != r) r.enabled = false;
                    Renderer[] childR = obj_Reincar_R.GetComponentsInChildren<Renderer>();
                    for (int i = 0; i < childR.Length; i++) childR[i].enabled = false;
                }
            }

            // 防御側
            GameObject obj_R = GameObject.Find("chara_R_001");
            GameObject obj_Talk_R = GameObject.Find("chara_R_Talk_001");
            // Defender counterparts of the attacker ids above, taken at request time for the same
            // reason.
            int id_def = moveRightOfUse("chara_R_001");     // 防御側画像
            int id_def_talk = moveRightOfUse("chara_R_Talk_001");   // 防御側会話画像
            textureManager.requestTexture(BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Defender, 4, "_3_01"),
                (Texture tex) =>
                {
                    // Defender copy of the attacker callback. The main object is applied directly
                    // when its id is current, and the talk object is either applied directly or
                    // handed to dropAttacher.
                    GameObject rrme = GameObject.Find("RightOfUseManager");
                    if (rrme != null)
                    {
                        var rrm = rrme.GetComponent<BattleRightOfUseManager>();
                        if (obj_R != null && id_def >= rrm.getCurrentId(obj_R.name))
                        {
                            obj_R.renderer.material.mainTexture = tex;
                        }
                        if (obj_Talk_R != null && id_def_talk >= rrm.getCurrentId(obj_Talk_R.name))
                        {
                            obj_Talk_R.renderer.material.mainTexture = tex;
                        }
                        else
                        {
                            dropAttacher("chara_R_Talk_001", tex, id_def_talk);
                        }
                    }
                    return;
                });

            // 攻撃側カード
            for (int i = 0; i < 5; i++)
            {
                // Slot i works on objects numbered 5 - i, so i = 0 handles Card_image_L_005 and i
                // = 4 handles Card_image_L_001. A missing card image skips the slot entirely; its
                // shadow and name objects are expected to exist whenever the image does.
                GameObject obj_CA = GameObject.Find("Card_image_L_00" + (5 - i).ToString());
                if (obj_CA == null)
                {
                    continue;
                }

                // ここで座標補正
                obj_CA.transform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1f);
                // Each later slot sits 0.01 lower in local y. For example, i = 3 gives -0.03, and
                // the matching shadow sits at 1 - 0.03 = 0.97.
                obj_CA.transform.localPosition = new Vector3(0f, -i * 0.01f, 0f);
                GameObject obj_CArd = GameObject.Find("Card_swdow_L_00" + (5 - i).ToString());
                obj_CArd.transform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1f);
                obj_CArd.transform.localPosition = new Vector3(0f, 1f - i * 0.01f, 0f);
                obj_CArd = GameObject.Find("Cardname_L_00" + (5 - i).ToString());
                // The name object takes the scale bias on x and z and keeps y at 1, unlike the
                // image and shadow, which scale x and y. It is placed at local z = 20.
                obj_CArd.transform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, 1f, BattleEnvironment.orthoScaleBias);
                obj_CArd.transform.localPosition = new Vector3(0f, 0f, 20f);

                // Slot i requests the attacker's card texture for index i. When the log says that
                // slot holds no valid character, the request uses the default card name registered
                // by DefaultTextureStore instead.
                string txname = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, i, "_1_03");
                if (!logManager.isValidateCharacter(0, i))
                {
                    txname = BattleFixedTables.getDefaultTextureName("_1_03");
                }
                textureManager.requestTexture(txname, (Texture tex)=>
                {
                    // obj_CA is declared inside the loop body, so each callback captures its own
                    // slot's card object rather than the last one found.
                    if (obj_CA != null)
                        obj_CA.renderer.material.mainTexture = tex;
                });
            }

            // 防御側カード(ボス戦だと含まれない)
            if (!bBoss)
            {
                // Mirrors the attacker loop with side 1 and R-side object names. In boss battles
                // it is skipped, so the defender's cards are neither positioned nor textured.
                for (int i = 0; i < 5; i++)
                {
                    GameObject obj_CA = GameObject.Find("Card_image_R_00" + (5 - i).ToString());
                    if (obj_CA == null)
                    {
                        continue;
                    }

                    // ここで座標補正
                    obj_CA.transform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1f);
                    obj_CA.transform.localPosition = new Vector3(0f, -i * 0.01f, 0f);
                    GameObject obj_CArd = GameObject.Find("Cardswdow_R_00" + (5 - i).ToString());
                    obj_CArd.transform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1f);
                    obj_CArd.transform.localPosition = new Vector3(0f, 1f - i * 0.01f, 0f);
                    obj_CArd = GameObject.Find("Cardname_R_00" + (5 - i).ToString());
                    obj_CArd.transform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, 1f, BattleEnvironment.orthoScaleBias);
                    obj_CArd.transform.localPosition = new Vector3(0f, 0f, 20f);

                    string txname = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Defender, i, "_1_03");
                    if (!logManager.isValidateCharacter(1, i))
                    {
                        txname = BattleFixedTables.getDefaultTextureName("_1_03");
                    }
                    textureManager.requestTexture(txname, (Texture tex) =>
                    {
                        if (obj_CA != null)
                            obj_CA.renderer.material.mainTexture = tex;
                    });
                }
            }

            // クエスト用BG
            if (bBoss && Singleton<QuestDataCache>.Valid && Singleton<QuestDataCache>.Instance.IsPlaying)
            {
                // Requested only in boss battles while the QuestDataCache singleton is valid and
                // reports a quest playing. The target Back_001 under Back_001_A is looked up when
                // the texture arrives, not when it is requested.
                GameObject obj_BG = GameObject.Find("btl_Back_001");
                if (obj_BG != null)
                {
                    string txname = BattleFixedTables.getBGName("questBG");
                    textureManager.requestTexture(txname, (Texture tex) =>
                    {
                        if (obj_BG != null)
                        {
                            Transform backA = obj_BG.transform.FindChild("Back_001_A");
                            if (backA != null)
                            {
                                Transform back = backA.FindChild("Back_001");
                                back.gameObject.renderer.material.mainTexture = tex;
                            }
                        }
                    });
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Passed only to the defender's voice in addTalk. When that voice ends, it calls onStart on
    /// WaitButtonObj's BattlePlayerInput, the same method CreateSkipButton wires to the intro skip
    /// button. If the object or component is missing, nothing happens. Because it is static, one
    /// delegate instance serves every BattleEventList_Intro.
    /// </summary>
    static BattleEventListBase.PlayVoice.VoiceEndCallback voice_callback = new BattleEventListBase.PlayVoice.VoiceEndCallback(() =>
    {
        GameObject waitBtnObj = GameObject.Find("WaitButtonObj");
        if (waitBtnObj != null)
        {
            BattlePlayerInput playerINP = waitBtnObj.GetComponent<BattlePlayerInput>();
            if (playerINP != null)
            {
                playerINP.onStart();
            }
        }
    });
    public BattleEventList_Intro()
    {
    }

    /// <summary>
    /// Reads the current message, which must be msg_initialize, and appends the intro's clips
    /// before advancing. The next message decides what follows. Optional stages run in a fixed
    /// order: PreCannon for any of seven messages, then PreRound_Initialize, then the always-added
    /// TaishoOut clip, then Friend. Each nested creator advances the shared iterator, so it.get()
    /// reads where that creator stopped. The method returns the Round or FinalResult creator's
    /// result; anything else returns an error string after logging a warning.
    /// </summary>
    public override string create(BattleEventListBase.MsgEnumerator it, BattleEventListBase.Info info, ref List<BattleFlowList.Clips> clips)
    {
        // msg_initialize(初期表示)
        BattleLogManager.Process.ProcMessage pm = it.get();
        if (pm == null)
        {
            var msg = "error: iterator is null in BattleEventList_Intro.";
            BattleDebug.LogWarning(msg, debugId);
            return msg;
        }

        // A wrong first message leaves clips untouched; the warning text includes the message
        // actually found.
        if (pm.msg != "msg_initialize")
        {
            var msg = "error: not msg_initialize in BattleEventList_Intro. [" + pm.msg + "]";
            BattleDebug.LogWarning(msg, debugId);
            return msg;
        }

        // The three helpers append to the same list, so the start, skip-button, talk, voice,
        // pending and end clips appear in exactly this order.
        addIntroStart(pm, info, ref clips);
        addTalk(pm, info, ref clips);
        addPlayerWait(pm, info, ref clips);

        BattleDebug.Log("ok: Intro", debugId);

        // 初期配置
        pm = it.next();
        // next() has advanced past msg_initialize; a null here means the log ended right after it.
        if (pm == null)
        {
            var msg = "error: not found next message in BattleEventList_Intro.";
            BattleDebug.LogWarning(msg, debugId);
            return msg;
        }

        BattleEventListBase nextCreator = null;

        //	変身演出
        if (pm.msg == "msg_cannon" ||
            pm.msg == "msg_attribbonus_a" ||
            pm.msg == "msg_attribbonus_d" ||
            pm.msg == "msg_skill_a" ||
            pm.msg == "msg_skill_d" ||
            pm.msg == "msg_tactics_a" ||
            pm.msg == "msg_tactics_d")
        {
            // The nested creator's returned string is ignored here. Only the iterator position it
            // leaves behind is used, re-read with get().
            nextCreator = new BattleEventList_PreCannon();
            nextCreator.create(it, info, ref clips);
            pm = it.get();
            if (pm == null)
            {
                var msg = "error: next message is not exist in BattleEventList_Intro.";
                BattleDebug.LogWarning(msg, debugId);
                return msg;
            }
        }

        // 全ラウンド前の演出
        if (pm.msg == "msg_preround_initialize")
        {
            BattleDebug.Log("ok: Pre-round initialize", debugId);

            // After this stage pm is re-read from the iterator. The TaishoOut clip is then
            // appended whether or not any optional stage ran, so it always comes after them and
            // before the friend stage and the first round.
            nextCreator = new BattleEventList_PreRound_Initialize();
            nextCreator.create(it, info, ref clips);

            pm = it.get();
        }

        // 襖閉め
        addTaishoOut(info, ref clips);

        // フレンド演出
        if (pm.msg == "msg_round_friend")
        {
			BattleDebug.Log("ok: PBattleLogManager.Process.msg_round_friend", debugId);
			nextCreator = new BattleEventList_Friend();
			nextCreator.create(it, info, ref clips);
			pm = it.get();
        }

        // 1R目
        if (pm.msg == "msg_round_begin")
        {
            BattleDebug.Log("ok: First round begin", debugId);
            nextCreator = new BattleEventList_Round();
            // Returning the nested creator's result makes its success or error string the result
            // of the whole intro.
            return nextCreator.create(it, info, ref clips);
        }

        // 負け演出
        if (pm.msg == "msg_final_result")
        {
            // A final result straight after the intro stages skips the round clips entirely.
            nextCreator = new BattleEventList_FinalResult();
            return nextCreator.create(it, info, ref clips);
        }

        {
            // Reached for any message that is neither a round begin nor a final result once the
            // optional stages are past.
            var msg = "error: unknown next message [" + pm.msg + "] in BattleEventList_Intro.";
            BattleDebug.LogWarning(msg, debugId);
            return msg;
        }
    }

    /// <summary>
    /// Appends the start clip's animation names. First comes the fixed attacker-side set, then one
    /// background picked by the BattleCategory singleton's category, then the battle-name animation
    /// for the log manager's category. Last come either the boss gauges and boss parameter
    /// animation or the defender's five cards, deck, deck icon and player parameter animations.
    /// </summary>
    private void addIntro(BattleEventListBase.Info info, ref BattleFlowList.Clips clip)
    {
        clip.add(new string[]{
            "Intro_0001",
            "Intro_0001_Chara_L",
            "Intro_0001_Chara_R",
            "Intro_0001_Card_L_001",
            "Intro_0001_Card_L_002",
            "Intro_0001_Card_L_003",
            "Intro_0001_Card_L_004",
            "Intro_0001_Card_L_005",
            "Intro_0001_CardDeck_L",
            "Intro_0001_StartButtom",
            "Intro_0001_Param_Pleyer_L",
            "Intro_0001_Fade",
            "effect_99_N_0001",
        });


        if (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu)
        {
            // The background name is the prefix plus the raid boss suffix for the log's monster
            // id. A suffix "A2" would give "<BG>Intro_0001_Back_A2"; an empty suffix falls back to
            // the AKRT background.
            string txname = "<BG>Intro_0001_Back_";
            string txid = info.logManager.getMonsterId();
            string suffix = Singleton<RaidBossBattleTableAccessor>.Instance.getSuffix(txid);
            if (suffix == string.Empty)
            {
                clip.add(new string[] { "<BG>Intro_0001_Back_AKRT" });
            }
            else
            {
                clip.add(new string[]{
                    txname+suffix,
                });
            }
        }
        else if (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Siege)
        {
            // The siege id is appended after "_00": id 3 gives "<BG>Intro_0001_Back_Siege_003",
            // and id 12 gives "<BG>Intro_0001_Back_Siege_0012".
            clip.add(new string[]{
                "<BG>Intro_0001_Back_Siege_00"+info.logManager.getCurSiegeId(),
            });
        }
        else if (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic)
        {
            string txname = "eff_";
            string txid = info.logManager.getMonsterId();
            // Both a null and an empty suffix fall back to "eff_GiganticRaidBoss_001_01";
            // otherwise the name is "eff_" plus the suffix.
            string suffix = Singleton<GiganticRaidBossTableAccessor>.Instance.getSuffix(txid);
            if (suffix == null || suffix == string.Empty)
            {
                clip.add(new string[] { "eff_GiganticRaidBoss_001_01" });
            }
            else
            {
                clip.add(new string[]{
                    txname+suffix,
                });
            }
            // Gigantic battles also get a task that switches on the GiganticRaidBossBG object
            // under BattleGrandParent when the clip runs.
            clip.addTask(new GiganticRaidBossBGActive());
        }
        else
        {
            clip.add(new string[]{
            "<BG>Intro_0001_Back",
            });
        }

        // Each category with a title maps to its battle-name animation; a category missing from
        // the map adds no title. This lookup uses the log manager's category, while the background
        // above uses the BattleCategory singleton.
        var dic = new Dictionary<BattleCategory.Category, string>();
        dic[BattleCategory.Category.Akirasetsu] = "Intro_0001_BattleName_001";
        dic[BattleCategory.Category.VS] = "Intro_0001_BattleName_002";
        dic[BattleCategory.Category.Tenkawakeme] = "Intro_0001_BattleName_003";
        dic[BattleCategory.Category.Enemy] = "Intro_0001_BattleName_004";
        dic[BattleCategory.Category.Boss] = "Intro_0001_BattleName_005";
        dic[BattleCategory.Category.Siege] = "Intro_0001_BattleName_006";
        dic[BattleCategory.Category.Gigantic] = "Intro_0001_BattleName_007";
        dic[BattleCategory.Category.Strategy] = "Intro_0001_BattleName_008";
        if (dic.ContainsKey(info.logManager.getBattleCategory()))
        {
            clip.add(new string[]{
                dic[info.logManager.getBattleCategory()], // バトル名前
            });
        }
        // Boss battles show gauges and a boss parameter panel instead of the defender's cards.
        // InitTextureLoadingRequest and addTaishoOut make the same boss/non-boss split.
        if (info.isBoss)
        {
            clip.add(new string[]{
                "Intro_0001_Guage_L",
                "Intro_0001_Guage_R",
            });
            clip.add(new string[]{
                "Boss_Intro_0001_Param_R",
            });
        }
        else
        {
            clip.add(new string[]{
                "Intro_0001_Card_R_001",
                "Intro_0001_Card_R_002",
                "Intro_0001_Card_R_003",
                "Intro_0001_Card_R_004",
                "Intro_0001_Card_R_005",
                "Intro_0001_CardDeck_R",
                "Intro_0001_CardDeck_Icon",
            });
            clip.add(new string[]{
                "Intro_0001_Param_Pleyer_R",
            });
        }
    }

    /// <summary>
    /// Builds the Intro_0001 clip, adding its tasks in this order: fallback textures, texture
    /// requests, initial stats and HP, left and right side markers, skip button and skip-game
    /// handling, card icons, name plates, bonus icons and the start sound. A second clip holding
    /// only the intro skip-button task follows it in the list. In boss battles, a name-plate
    /// texture task for the defender is added to the start clip last.
    /// </summary>
    void addIntroStart(BattleLogManager.Process.ProcMessage pm, BattleEventListBase.Info info, ref List<BattleFlowList.Clips> clips)
    {
        BattleFlowList.Clips startC = new BattleFlowList.Clips("Intro_0001", new string[] { });
        addIntro(info, ref startC);
        
        // デフォルトテクスチャ登録
        startC.addTask(new DefaultTextureStore());

        // テクスチャロード
        startC.addTask(new InitTextureLoadingRequest(info.isBoss, info.logManager));

        // ステータス初期値の設定
        Dictionary<string,BattleLogManager.Process.HPManager.Ev> adic =
            pm.paramMap["param"].hash["ADI"] as Dictionary<string,BattleLogManager.Process.HPManager.Ev>;

        // The ADI entry of the message's param hash holds per-side totals keyed by Ev.key(side,
        // -1), with side 0 the attacker and 1 the defender. If the entry is not of that dictionary
        // type, the as-cast yields null and no stats or HP are set. The left-side attribute, round
        // and grade tasks after this block still run. The dictionary indexers below throw if
        // either side's key is missing.
        if (adic != null)
        {
            int Attcaker = 0;
            int Defencer = 1;
            var attackerTotal = adic[BattleLogManager.Process.HPManager.Ev.key(Attcaker, -1)];
            // The attacker's attack, defence and intelligence totals go to the L_ parameters with
            // true as the last argument; the non-boss defender values further down pass false.
            startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.PlayerParam, "L_ATK", attackerTotal.total_atk, true));
            startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.PlayerParam, "L_DEF", attackerTotal.total_def, true));
            startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.PlayerParam, "L_INT", attackerTotal.total_intel, true));
            var defenderTotal = adic[BattleLogManager.Process.HPManager.Ev.key(Defencer, -1)];
            if (info.isBoss)
            {
                // In boss battles the attacker's gauge is given its own HP as both values. For the
                // defender, Akirasetsu and Gigantic read maxHP and initHP from the param hash, so
                // the boss can start below full, for example initHP 600 of maxHP 1000. Other
                // categories use the defender's current HP for both. The casts unbox, so those
                // entries must hold boxed long values.
                var hdic = pm.paramMap["param"].hash["HP"] as Dictionary<string, BattleLogManager.Process.HPManager.EvHP>;
                if (hdic != null)
                {
                    var atkHp = hdic[BattleLogManager.Process.HPManager.EvHP.key(Attcaker)];
                    var defHp = hdic[BattleLogManager.Process.HPManager.EvHP.key(Defencer)];
                    long maxHp = atkHp.hp;
                    long hp = defHp.hp;
                    long ihp = hp;
                    if (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu ||
                        Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic)
                    {
                        hp = (long)pm.paramMap["param"].hash["maxHP"];
                        ihp = (long)pm.paramMap["param"].hash["initHP"];
                    }
                    startC.addTask(new BattleEventListBase.ChangeHP(0, maxHp, maxHp));
                    startC.addTask(new BattleEventListBase.ChangeHP(1, ihp, hp));
                }
                if (defenderTotal != null)
                {
                    // ボス戦はR側のステータス表示が異なる
                    startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.BushoParam, "R_B_ATK", defenderTotal.total_atk, true));
                    startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.BushoParam, "R_B_DEF", defenderTotal.total_def, true));
                    startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.BushoParam, "R_B_INT", defenderTotal.total_intel, true));
                }
                // The boss side's markers come from the monster's initial attribute, a round value
                // of "d" and grade 1. Its stats above use BushoParam targets rather than the
                // PlayerParam ones used for a non-boss defender.
                startC.addTask(new BattleEventListBase.SetAttribute("R_B_SP", info.logManager.getMonsterAttributeInitial()));
                startC.addTask(new BattleEventListBase.ChangeValue("R_B_RND", "d", false));
                startC.addTask(new BattleEventListBase.SetGrade("R_B_GRD", 1));
            }
            else if (defenderTotal != null)
            {
                startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.PlayerParam, "R_ATK", defenderTotal.total_atk, false));
                startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.PlayerParam, "R_DEF", defenderTotal.total_def, false));
                startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.PlayerParam, "R_INT", defenderTotal.total_intel, false));
            }
        }
        // These left-side markers are set in every battle, even when ADI is missing: attribute
        // "H", round 1 and grade 1.
        startC.addTask(new BattleEventListBase.SetAttribute("L_B_SP", "H"));
        startC.addTask(new BattleEventListBase.ChangeValue(BattleEventListBase.ChangeValue.Target.Other, "L_B_RND", 1, true));
        startC.addTask(new BattleEventListBase.SetGrade("L_B_GRD", 1));

        // スキップボタンを表示するまでの時間をあける
        startC.addTask(new ActiveSkipButton(0.5f));

        // リプレイの場合はリプレイアイコンを表示する
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            startC.addTask(new ActiveReplayIcon());
        }

        // Opens a 3 second window that matters only in skip mode; see SkipGame for what happens in
        // it.
        startC.addTask(new SkipGame(3.0f));

        // カードアイコンManager初期化
        startC.addTask(new CardIconManagerInitialize());

        // ユーザー名をアタッチ
        startC.addTask(new AttachUserName(0, info.logManager));
        // A boss has no player name plate, so only the attacker's is attached.
        if (!info.isBoss)
        {
            startC.addTask(new AttachUserName(1, info.logManager));
        }

        // ボーナスアイコン登録
        if (!info.logManager.isReplay())
        {
            // Not created in replays; addPlayerWait likewise skips deleting them in replays.
            startC.addTask(new BonusIcon(info.logManager));
        }

        // Start音再生
        startC.addTask(new BattleEventListBase.StartSound(info.logManager));
        clips.Add(startC);

        // Kept as its own clip after the start clip. Its single task creates the button that
        // targets the VS_Start_0001 end clip.
        BattleFlowList.Clips skipBtnC = new BattleFlowList.Clips("__IntroSkipButton__");
        attachIntroSkipButton(ref skipBtnC);
        clips.Add(skipBtnC);

        // 名前プレートのテクスチャー
        if (info.isBoss)
        {
            startC.addTask(new BattleEventListBase.NamePlateTextureChange(BattleLogManager.Target.Defender, 4));
        }
    }

    void attachIntroSkipButton(ref BattleFlowList.Clips clip)
    {
        // "VS_Start_0001" is the trigger name of the end clip built in addPlayerWait;
        // CreateSkipButton hands it to BattlePlayerInput as skipClipName.
        clip.addTask(new CreateSkipButton("VS_Start_0001"));
    }

    void addPlayerWait(BattleLogManager.Process.ProcMessage pm, BattleEventListBase.Info info, ref List<BattleFlowList.Clips> clips)
    {
        // The pending clip's main task, CreatePending, returns false on every call; the end clip
        // follows it in the list.
        BattleFlowList.Clips waitC = new BattleFlowList.Clips("__Pending__");
        waitC.mainTask = new CreatePending();
        clips.Add(waitC);

        BattleFlowList.Clips endC = new BattleFlowList.Clips("VS_Start_0001", new string[] {
            "effect_99_N_0002",
            "VS_Start_0001_Fade",
            "StartButtom_Killer",
        });
        // The deletions use the names BonusIcon gives its objects: BonusIcon itself, then, with
        // slot number 5 - i, deckBonusIcon5 down to deckBonusIcon1 and timelineBonusIcon_L_5 and
        // _R_5 down to _1. GameObjectDelete ignores missing objects, so deleting a name that was
        // never created is harmless.
        if (!info.logManager.isReplay())
        {
            endC.addTask(new GameObjectDelete("BonusIcon"));
            for (int i = 0; i < 5; i++)
            {
                endC.addTask(new GameObjectDelete("deckBonusIcon" + (5 - i)));
                endC.addTask(new GameObjectDelete("timelineBonusIcon_L_" + (5-i)));
                endC.addTask(new GameObjectDelete("timelineBonusIcon_R_" + (5-i)));
            }
        }
        clips.Add(endC);
    }

    void addTalk(BattleLogManager.Process.ProcMessage pm, BattleEventListBase.Info info, ref List<BattleFlowList.Clips> clips)
    {
        // Attacker talk clips wrap the attacker's voice clip, and the defender's wrap the
        // defender's voice clip. Only the defender's voice carries voice_callback, so onStart is
        // called when that voice ends.
        int attacker = 0, defencer = 1;

        // 開始演出1
        clips.Add(new BattleFlowList.Clips("Intro_Talk_A0001"));
        addVoice(attacker, pm, ref clips, null);
        clips.Add(new BattleFlowList.Clips("Intro_Talk_A0002"));

        // 開始演出2
        clips.Add(new BattleFlowList.Clips("Intro_Talk_D0001"));
        addVoice(defencer, pm, ref clips, voice_callback);
        clips.Add(new BattleFlowList.Clips("Intro_Talk_D0002"));

    }

    /// <summary>
    /// Wraps a PlayVoice for the given side as the main task of a __Voice__ clip. The character
    /// index is fixed at 4, the index also used for the character textures, and the voice scene is
    /// BeforeBattle. callback may be null, as it is for the attacker.
    /// </summary>
    private void addVoice(int target, BattleLogManager.Process.ProcMessage pm, ref List<BattleFlowList.Clips> clips, BattleEventListBase.PlayVoice.VoiceEndCallback callback)
    {
        BattleFlowList.Clips vc = new BattleFlowList.Clips("__Voice__");
        var charId = 4;

        vc.setMainTask(new BattleEventListBase.PlayVoice(target, charId, VoiceTableAccessor.VoiceScene.BeforeBattle, callback));
        clips.Add(vc);
    }

    /// <summary>
    /// The TaishoOut clip always has the fade and left-side animations. Boss battles add only the
    /// boss parameter animation; other battles add the defender's character and parameter
    /// animations.
    /// </summary>
    void addTaishoOut(BattleEventListBase.Info info, ref List<BattleFlowList.Clips> clips)
    {
        // 開始演出3
        BattleFlowList.Clips c = new BattleFlowList.Clips(
            "Intro_TaishoOut_0001", // trigger
            new string[] {
                "Intro_TaishoOut_0001_Fade",
                "Intro_TaishoOut_0001_Chara_L",
                "Intro_TaishoOut_0001_Param_L",
            });
        if (info.isBoss)
        {
            c.add(new string[]{
                "Boss_Intro_TaishoOut_0001_Param_R",
            });
        }
        else
        {
            c.add(new string[]{
                "Intro_TaishoOut_0001_Chara_R",
                "Intro_TaishoOut_0001_Param_R",
            });
        }
        clips.Add(c);
    }

    /// <summary>
    /// Instantiates the waitbutton prefab at (0, 60, 10010) with the identity rotation and names it
    /// IntroSkipButton. Its UIButton is wired to call onStart on WaitButtonObj's BattlePlayerInput,
    /// and that input object also receives the clip name to skip to and the button object.
    /// WaitButtonObj must exist when the task runs; the task completes in one call.
    /// </summary>
    class CreateSkipButton : BattleTask
    {
        private String skipClipName = string.Empty;

        public CreateSkipButton(String skipClipName) : base("CreateSkipButton")
        {
            this.skipClipName = skipClipName;
        }

        protected override bool innerExecute()
        {
            GameObject prefab = BattleResourceLoader.loadPrefab("waitbutton");
            GameObject skb = (GameObject)GameObject.Instantiate(prefab, 
                new Vector3(0, 60.0f, 10010), new Quaternion(0f,0f,0f,1f));
            skb.name = "IntroSkipButton";
            skb.active = true;

            UIButton btn = skb.GetComponent<UIButton>();
            BattlePlayerInput script = GameObject.Find("WaitButtonObj").GetComponent<BattlePlayerInput>();
            btn.scriptWithMethodToInvoke = script;
            btn.methodToInvoke = "onStart";

            script.skipClipName = skipClipName;
            script.button = skb;

            return true;
        }
    }

    /// <summary>
    /// Keeps no state and returns false on every call; it is used only as the main task of the
    /// __Pending__ clip.
    /// </summary>
    class CreatePending : BattleTask
    {
        public CreatePending() : base("CreatePending")
        {
        }

        protected override bool innerExecute()
        {
            return false;
        }
    }

    /// <summary>
    /// Waits before showing the skip and overcrank buttons. Each call subtracts the frame's
    /// deltaTime from waitTime_ and returns false while time remains, so 0.5 s at 60 fps takes
    /// about 30 calls. On the first call past the wait, changeObject replaces the buttons under
    /// root. The skip and overcrank buttons are then activated, and the overcrank blinker is set up
    /// when present.
    /// </summary>
    class ActiveSkipButton : BattleTask
    {
        private float waitTime_;
        /// <summary>
        /// Guards changeObject so the buttons are replaced at most once per task instance.
        /// </summary>
        bool bChangeObject_ = false;

        public ActiveSkipButton(float waitTime) : base("ActiveSkipButton")
        {
            waitTime_ = waitTime;
        }

        /// <summary>
        /// Destroys any existing SkipButton, OvercrankButton and ReplayBtn under root and
        /// instantiates replacements from SceneResources. Each is renamed so later FindChild calls
        /// by name reach it. The skip and replay buttons report to the SkipButtonObserver's
        /// MonoBehaviour, and the overcrank button reports to its own blinker. Positions depend on
        /// the layout, and the ReplayingIcon is moved but not shown here.
        /// </summary>
        void changeObject()
        {
            if (!bChangeObject_)
            {
                Configs.LayoutType layoutType = ServiceLocator<Configs>.Instance.Layout;

                // スキップボタンを新規のスキップボタンオブジェクトに変更
                GameObject root = GameObject.Find("root");
                Transform buttonTransform = root.transform.FindChild("SkipButton");
                if (buttonTransform != null)
                {
                    GameObject.Destroy(buttonTransform.gameObject);
                }
                GameObject button = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("SkipButton"));
                Transform skipButtonObserver = root.transform.FindChild("SkipButtonObserver");
                button.name = "SkipButton";
                button.GetComponent<UIButton>().scriptWithMethodToInvoke = skipButtonObserver.GetComponent<MonoBehaviour>();
                buttonTransform = button.transform;
                buttonTransform.parent = root.transform;
                Vector3 pos = new Vector3();
                // The Low layout places the skip button at x 64 and the overcrank button at -64;
                // other layouts use 60 and -60, with both buttons at y 282.
                switch (layoutType)
                {
                    case Configs.LayoutType.Low:
                        pos = new Vector3(64.0f, 282.0f, 10010);
                        break;
                    default:
                        pos = new Vector3(60.0f, 282.0f, 10010);
                        break;
                }
                buttonTransform.localPosition = pos;
                buttonTransform.localScale = new Vector3(BattleEnvironment.orthoScaleBias,BattleEnvironment.orthoScaleBias, 1f);

                // 加速ボタンを新規のオブジェクトに変更
                buttonTransform = root.transform.FindChild("OvercrankButton");
                if (buttonTransform != null)
                {
                    GameObject.Destroy(buttonTransform.gameObject);
                }
                button = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("OvercrankButton"));
                button.name = "OvercrankButton";
                button.GetComponent<UIButton>().scriptWithMethodToInvoke = button.GetComponent<BattleOvercrankBtnBlinker>();
                buttonTransform = button.transform;
                buttonTransform.parent = root.transform;
                switch (layoutType)
                {
                    case Configs.LayoutType.Low:
                        pos = new Vector3(-64.0f, 282.0f, 10010);
                        break;
                    default:
                        pos = new Vector3(-60.0f, 282.0f, 10010);
                        break;
                }
                buttonTransform.localPosition = pos;
                buttonTransform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1f);

                // 観戦解除ボタンを新規のオブジェクトに変更
                buttonTransform = root.transform.FindChild("ReplayBtn");
                if (buttonTransform != null)
                {
                    GameObject.Destroy(buttonTransform.gameObject);
                }
                button = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("ReplayBtn"));
                skipButtonObserver = root.transform.FindChild("SkipButtonObserver");
                button.name = "ReplayBtn";
                button.GetComponent<UIButton>().scriptWithMethodToInvoke = skipButtonObserver.GetComponent<MonoBehaviour>();
                buttonTransform = button.transform;
                buttonTransform.parent = root.transform;
                Vector3 replayBtnPos = new Vector3();
                Vector3 replayLocalScale = new Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1f);
                switch (layoutType)
                {
                    case Configs.LayoutType.Low:
                        replayBtnPos = new Vector3(-228f, 270f, 10005);
                        break;
                    default:
                        // The default layout puts the replay button nearer the centre and enlarges
                        // it to 1.25 times the scale bias; the Low layout uses the plain bias at
                        // (-228, 270).
                        replayBtnPos = new Vector3(-167f, 264f, 10005);
                        replayLocalScale = new Vector3(BattleEnvironment.orthoScaleBias * 1.25f, BattleEnvironment.orthoScaleBias * 1.25f, 1f);
                        break;
                }
                buttonTransform.localPosition = replayBtnPos;
                buttonTransform.localScale = replayLocalScale;
                // The replay button starts inactive, and this task never activates it.
                buttonTransform.gameObject.active = false;

                // 観戦アイコン移動
                Transform replayingIcon = root.transform.FindChild("ReplayingIcon");
                Vector3 replayicnPos = new Vector3(0f, 220f, 10010);
                // Only repositioned here; ActiveReplayIcon, added only in inner replay mode, is
                // what activates it.
                replayingIcon.localPosition = replayicnPos;

                bChangeObject_ = true;
            }
        }

        protected override bool innerExecute()
        {
            waitTime_ -= UnityEngine.Time.deltaTime;

            if (waitTime_ > 0)
            {
                return false;
            }

            changeObject();

            GameObject root = GameObject.Find("root");

            Transform st = root.transform.FindChild("SkipButton");
            if (st != null)
            {
                st.gameObject.SetActiveRecursively(true);
            }

            Transform ot = root.transform.FindChild("OvercrankButton");
            if (ot != null)
            {
                ot.gameObject.SetActiveRecursively(true);
                BattleOvercrankBtnBlinker control = ot.GetComponent<BattleOvercrankBtnBlinker>();
                if (control != null)
                {
                    control.setup();
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Activates root's ReplayingIcon and its children, returning false while the icon cannot be
    /// found. addIntroStart adds it only in inner replay mode, after ActiveSkipButton, which moves
    /// the same icon.
    /// </summary>
    class ActiveReplayIcon : BattleTask
    {
        public ActiveReplayIcon() : base("ActiveReplayIcon")
        {
        }

        protected override bool innerExecute()
        {
            GameObject root = GameObject.Find("root");
            Transform icon = root.transform.FindChild("ReplayingIcon");
            if (icon != null)
            {
                icon.gameObject.SetActiveRecursively(true);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Requests deck bonus data over a reliable RPC and returns true immediately; the icons are
    /// built later in the getDeckBonus result callback. Outside Siege battles the callback first
    /// creates the main BonusIcon under BattleGrandParent and hands it the result. A missing
    /// parent, prefab, instance or DeckBonusIcon component returns from the whole callback, so the
    /// per-card icons are skipped too. Afterwards it adds deck-bonus icons to attacker cards and
    /// time-limited icons to both sides' cards.
    /// </summary>
    class BonusIcon : BattleTask
    {
        private BattleLogManager logManager;

        public BonusIcon(BattleLogManager logManager) : base("BonusIcon")
        {
            this.logManager = logManager;
        }

        protected override bool innerExecute()
        {
            // The callback runs after this method has returned. It reads bonus data through this
            // captured local, while the HP-battle check further down reads the field; both refer
            // to the same manager.
            BattleLogManager localLogMng = this.logManager;
            ServiceLocator<RpcQueue>.Instance
            .reliable((object sender) =>
            {
                WebApiClient client = (WebApiClient)sender;
                client.getDeckBonus((object result) =>
                {
                    BattleCategory.Category cat = Singleton<BattleCategory>.Instance.category;
                    if(cat != BattleCategory.Category.Siege)
                    {
                        GameObject parent = GameObject.Find("BattleGrandParent"); // 親オブジェクト
                        if (parent == null)
                        {
                            return;
                        }
                        // ボーナスアイコン本体
                        GameObject prefab = SceneResources.load<GameObject>("bonusIcon_sp");
                        if (prefab == null)
                        {
                            return;
                        }
                        GameObject bonusBody = (GameObject)GameObject.Instantiate(prefab);
                        if (bonusBody == null)
                        {
                            return;
                        }
                        bonusBody.name = "BonusIcon";
                        bonusBody.transform.parent = parent.transform;
                        bonusBody.transform.localPosition = new UnityEngine.Vector3(-353, 260, 10010);
                        // Scaled up only when the bias exceeds 1; with a bias at or below 1 the
                        // prefab keeps its own scale.
                        if (BattleEnvironment.orthoScaleBias > 1f)
                        {
                            bonusBody.transform.localScale = new UnityEngine.Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1f);
                        }
                        // Looks up the camera through FindChild with the path "/MainCamera" and
                        // passes it to every collider child under the icon as its RayCamera.
                        Camera cam = bonusBody.transform.FindChild("/MainCamera").GetComponent<Camera>();

                        // クリックコールバックデリゲートセット
                        MakeMiscComponent.SetColliderCallbackRepeatRecursiveDelegate(bonusBody.transform, (child) =>
                        {
                            child.RayCamera = cam;
                        }, true);

                        DeckBonusIcon icon = bonusBody.GetComponent<DeckBonusIcon>();
                        if (icon == null)
                        {
                            return;
                        }
                        icon.setUp(result);
                    }
                    // デッキボーナスアイコン作成(左のみ)
                    GameObject bonusPackage = SceneResources.load<GameObject>("DeckBonusIconPrefab"); // デッキボーナスアイコン
                    if (bonusPackage != null)
                    {
                        // Slot i adds to card root 5 - i. Slots with no bonus data or no card
                        // object are skipped, and only a positive deck value gets an icon.
                        for (int i = 0; i < 5; ++i)
                        {
                            BattleLogManager.Information.Base.Bonus timeData = localLogMng.getBonus(BattleLogManager.Target.Attacker, i);
                            if(timeData == null)
                            {
                                continue;
                            }
                            GameObject card = GameObject.Find("Card_L_Root_00" + (5 - i)); // カード親オブジェクト
                            if (card == null)
                            {
                                continue;
                            }
                            // デッキボーナスアイコン
                            if (timeData.getDeckValue() > 0)
                            {
                                GameObject deckBonusIcon = (GameObject)GameObject.Instantiate(bonusPackage);
                                deckBonusIcon.name = "deckBonusIcon" + (5 - i);
                                deckBonusIcon.transform.parent = card.transform;
                                deckBonusIcon.transform.localPosition = new UnityEngine.Vector3(-18, -5, -33);
                                PackedSprite sprite = deckBonusIcon.GetComponent<PackedSprite>();
                                // Integer division by 10 picks the animation: a deck value of 30
                                // plays "b3", and 35 also plays "b3".
                                long bonusValue = timeData.getDeckValue() / 10;
                                sprite.DoAnim("b" + bonusValue);
                            }
                        }
                    }

                    GameObject timeLimitBonusPackege = SceneResources.load<GameObject>("timelimitBonusIconPrefab"); // 期間限定ボーナスアイコン
                    if (timeLimitBonusPackege != null)
                    {
                        // j = 0 is the attacker with letter L, and j = 1 the defender with R. The
                        // letter goes into both the card root name and the icon name, so j = 1, i
                        // = 0 gives timelineBonusIcon_R_5 on Card_R_Root_005.
                        for (int j = 0; j < 2; j++)
                        {
                            BattleLogManager.Target target = (BattleLogManager.Target)(j == 0 ? BattleLogManager.Target.Attacker : BattleLogManager.Target.Defender);
                            string Letter = j == 0 ? "L" : "R";

                            for (int i = 0; i < 5; ++i)
                            {
                                BattleLogManager.Information.Base.Bonus timeData = localLogMng.getBonus(target, i);
                                if (timeData == null)
                                {
                                    continue;
                                }
                                GameObject card = GameObject.Find("Card_" + Letter + "_Root_00" + (5 - i)); // カード親オブジェクト
                                if (card == null)
                                {
                                    continue;
                                }
                                // 期間限定ボーナスアイコン
                                if (timeData.isValidateLimitedTimeBonus())
                                {
                                    GameObject deckBonusIcon = (GameObject)GameObject.Instantiate(timeLimitBonusPackege);
                                    deckBonusIcon.name = "timelineBonusIcon_"+ Letter + "_" + (5 - i);
                                    deckBonusIcon.transform.parent = card.transform;
                                    deckBonusIcon.transform.localPosition = new UnityEngine.Vector3(21, -5, -33);
                                    PackedSprite sprite = deckBonusIcon.GetComponent<PackedSprite>();
                                    BattleBonusBlinker blinker = deckBonusIcon.AddComponent<BattleBonusBlinker>();


                                    // VS and Tenkawakeme get a side-specific blink animation.
                                    // Other categories get "quest" on both sides only when the log
                                    // reports an HP battle; otherwise no animation name is added.
                                    if (cat == BattleCategory.Category.VS || cat == BattleCategory.Category.Tenkawakeme)
                                    {
                                        if (j == 0) blinker.addAnimName("attack");
                                        else if (j == 1) blinker.addAnimName("defence");
                                    }
                                    else if (logManager.nowHPBattle())
                                    {
                                        if (j == 0) blinker.addAnimName("quest");
                                        else if (j == 1) blinker.addAnimName("quest");
                                    }
							    }
                            }
                        }
                    }
                });
            });

            return true;
        }
    }

    /// <summary>
    /// Builds the name plate in the constructor, so the work happens when addIntroStart creates the
    /// task rather than when the clip runs. It instantiates the attacker or defender prefab,
    /// converts the name, country and level text meshes to SysFontText and ties each background to
    /// its text. It then sets the attribute icon texture and deactivates the plate. innerExecute
    /// later parents the plate to the side's root and activates it.
    /// </summary>
    class AttachUserName : BattleTask
    {
        private int target;
        private string name = string.Empty;
        private string countryName = string.Empty;
        /// <summary>
        /// Placeholder that the constructor overwrites; a player level of 25, for example, becomes
        /// "Lv. 25".
        /// </summary>
        private string level = "Lv. 1";

        private GameObject nameObj;

        public AttachUserName(int target, BattleLogManager logManager) : base("AttachUserName")
        {
            this.target = target;
            this.name = logManager.getPlayerName(target);
            this.level = "Lv. " + logManager.getPlayerLevel(target);
            CountrySettingAccessor countrySettingAccessor = Singleton<CountrySettingAccessor>.Instance;
            this.countryName = countrySettingAccessor.getDoubleCountryNameMessage(logManager.getPlayerCountry(target));

            // Only a target equal to the attacker value picks the attacker prefab; every other
            // target gets the defender prefab. If the prefab fails to load, nameObj stays null.
            GameObject prefab = SceneResources.load<GameObject>(target == (int)BattleLogManager.Target.Attacker ? "btl_name_attacker" : "btl_name_defender"); // ユーザーネームオブジェクト
            if (prefab != null)
            {
                nameObj = (GameObject)GameObject.Instantiate(prefab);
                Transform nameTr = nameObj.transform.FindChild("name");
                if (nameTr != null)
                {
                    // Name and level use length 10 and the country uses 15; each background below
                    // is converted with the same length as the text it backs.
                    SysFontText nameText = changeTextMeshtoSysFontText(target, nameTr.gameObject, 10);
                    if (nameText != null)
                    {
                        nameText.Text = name;
                    }
                }
                Transform countryTr = nameObj.transform.FindChild("country");
                if (countryTr != null)
                {
                    SysFontText countryText = changeTextMeshtoSysFontText(target, countryTr.gameObject, 15);
                    if (countryText != null)
                    {
                        countryText.Text = countryName;
                    }
                }
                Transform levelTr = nameObj.transform.FindChild("level");
                if (levelTr != null)
                {
                    SysFontText levelText = changeTextMeshtoSysFontText(target, levelTr.gameObject, 10);
                    if (levelText != null)
                    {
                        levelText.Text = level;
                    }
                }
                {
                    Transform backTr = nameObj.transform.FindChild("nameBack");
                    if (backTr != null)
                    {
                        SysFontText backText = changeTextMeshtoSysFontText(target, backTr.gameObject, 10);
                        if (backText != null)
                        {
                            // The back object's converted text serves only as a success check; the
                            // BattleTextBack is then pointed at the matching text transform.
                            backTr.gameObject.GetComponent<BattleTextBack>().setTarget(nameTr);
                        }
                    }
                }
                {
                    Transform backTr = nameObj.transform.FindChild("countryBack");
                    if (backTr != null)
                    {
                        SysFontText backText = changeTextMeshtoSysFontText(target, backTr.gameObject, 15);
                        if (backText != null)
                        {
                            backTr.gameObject.GetComponent<BattleTextBack>().setTarget(countryTr);
                        }
                    }
                }
                {
                    Transform backTr = nameObj.transform.FindChild("levelBack");
                    if (backTr != null)
                    {
                        SysFontText backText = changeTextMeshtoSysFontText(target, backTr.gameObject, 10);
                        if (backText != null)
                        {
                            backTr.gameObject.GetComponent<BattleTextBack>().setTarget(levelTr);
                        }
                    }
                }
                Transform attribTr = nameObj.transform.FindChild("attrib");
                if (attribTr != null)
                {
                    SimpleSprite sprite = attribTr.GetComponent<SimpleSprite>();
                    string attr = "human";
                    if (sprite != null)
                    {
                        // The player attribute maps to the evil or oni icon; anything else,
                        // including an unrecognised value, uses human.
                        switch (logManager.getPlayerAttribute(target))
                        {
                            case "evil": attr = "evil"; break;
                            case "oni": attr = "oni"; break;
                            default: attr = "human"; break;
                        }
                    }
                    Texture2D attribTex = SceneResources.load<Texture2D>("btl_name_attrib_" + attr);
                    if (attribTex != null)
                    {
                        sprite.renderer.material.mainTexture = attribTex;
                    }
                }
                // Kept inactive until innerExecute attaches it under its root.
                nameObj.SetActiveRecursively(false);
            }
        }

        SysFontText changeTextMeshtoSysFontText(int target, GameObject gm, int length)
        {
            // Uses font size 20 and left alignment, with the pivot top-left for the attacker and
            // top-right for any other target; only the length varies between callers.
            return MakeMiscComponent.changeTextMeshToSysFontText(gm, 20, target == (int)BattleLogManager.Target.Attacker ? SysFontText.PivotAlignment.TopLeft : SysFontText.PivotAlignment.TopRight, SysFont.Alignment.Left, 1, length);
        }

        /// <summary>
        /// Returns false until btl_name_attacker_Root or btl_name_defender_Root exists. It then
        /// parents the prepared plate there, moves it to the root's world position and activates
        /// it.
        /// </summary>
        protected override bool innerExecute()
        {
            string chara = target == (int)BattleLogManager.Target.Attacker ? "attacker" : "defender";
            string tgt = "btl_name_" + chara + "_Root";
            GameObject parent = GameObject.Find(tgt);
            if (parent == null)
            {
                return false;
            }

            nameObj.transform.parent = parent.transform;
            nameObj.transform.position = parent.transform.position;
            nameObj.SetActiveRecursively(true);
            return true;
        }
    }

    /// <summary>
    /// Destroys the object found by name, if any, and always completes, so deleting an icon that
    /// was never created, such as one for a slot without a bonus, is not an error.
    /// </summary>
    class GameObjectDelete : BattleTask
    {
        private string targetName;

        public GameObjectDelete(string targetName) : base("GameObjectDelete")
        {
            this.targetName = targetName;
        }

        protected override bool innerExecute()
        {
            if (targetName != null)
            {
                GameObject findObj = GameObject.Find(targetName);
                if (findObj)
                {
                    GameObject.Destroy(findObj);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Acts only in skip mode; otherwise it completes on the first call. Each call subtracts
    /// deltaTime, which Unity scales by Time.timeScale, so a raised time scale shortens the real
    /// wait. A Fire1 press during the wait turns skip mode off, resets the time scale to 1 and
    /// completes. If the wait runs out without a press, it calls onSkipBattle on the
    /// SkipButtonObserver's BattleSkipBtn.
    /// </summary>
    class SkipGame : BattleTask
    {
        private float waitTime;

        public SkipGame(float waitTime) : base("SkipGame")
        {
            this.waitTime = waitTime;
        }

        protected override bool innerExecute()
        {
            if (BattleEnvironment.getSkipModeEnable())
            {
                waitTime -= UnityEngine.Time.deltaTime;
                if (waitTime > 0f)
                {
                    if (UnityEngine.Input.GetButtonDown("Fire1"))
                    {
                        BattleEnvironment.skipModeEnable(false);
                        UnityEngine.Time.timeScale = 1f;
                        return true;
                    }
                    return false;
                }

                GameObject skipBtn = GameObject.Find("SkipButtonObserver");
                BattleSkipBtn ctrl = skipBtn.GetComponent<BattleSkipBtn>();

                ctrl.onSkipBattle();
                return true;
            }

            return true;
        }
    }

    class CardIconManagerInitialize : BattleTask
    {

        public CardIconManagerInitialize() : base("CardIconManagerInitialize")
        {
        }

        /// <summary>
        /// Calls setup on BattleCardIconManager when its object exists and completes either way;
        /// addIntroStart adds it after the skip-related tasks.
        /// </summary>
        protected override bool innerExecute()
        {
            UnityEngine.GameObject prefab = UnityEngine.GameObject.Find("BattleCardIconManager");
            if (prefab != null)
            {
                var icon = prefab.GetComponent<BattleCardIconManager>();
                icon.setup();
            }
            return true;
        }
    }

    class GiganticRaidBossBGActive : BattleTask
    {
        public GiganticRaidBossBGActive() : base("GiganticRaidBossBGActive")
        {
        }
        /// <summary>
        /// Switches on BattleGrandParent's GiganticRaidBossBG child recursively. addIntro adds this
        /// task only for Gigantic battles, and if either object is missing the task does nothing
        /// but still completes.
        /// </summary>
        protected override bool innerExecute()
        {
            UnityEngine.GameObject target = UnityEngine.GameObject.Find("BattleGrandParent");
            if (target != null)
            {
                var child = target.transform.FindChild("GiganticRaidBossBG");
                if (child != null)
                {
                    child.gameObject.SetActiveRecursively(true);
                }
            }

            return true;
        }
    }
}
