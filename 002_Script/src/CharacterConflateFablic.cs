/*
 * Drives one draggable card on the deck and fusion screens: it places its badge sprites for the
 * screen layout, handles drag-and-drop events, and moves itself between its parent base and post
 * containers. At drag start the parent base makes a copy. A drop on a post calls posting, a drop
 * on another card calls shaffle, and a drop anywhere else goes through removePost and returnBase.
 * Moves pair a post's returnFablic and AddFablic with an iTween move and scale, which can end in
 * destroyCopy. The can* checks build on cardDraggable, which matches the card's status flags
 * against the deck's current mode through canMoveMode.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterConflateFablic : MonoBehaviour {
    /// <summary>
    /// Duration in seconds shared by every iTween move and scale in changeMove, so a return to base
    /// takes 0.2 s both to slide and to resize.
    /// </summary>
    private const float dobleClickTime_ = 0.2f;

    public SimpleSprite fowardSprite_;                                  // 画像表示部
    public SimpleSprite backSprite_;                                    // 画像表示部
    public PackedSprite tropClass_;                                     // クラス
    public PackedSprite afterBonus_;                                    // 追加ボーナス
    public PackedSprite timeBonus_;                                     // 時間ボーナス
    public PackedSprite skillRarity_;                                   // スキルレア度（☆）
    public PackedSprite reincarSoul_;                                   // 転生魂
    public PackedSprite equipDisabled_;                                 // 装備可能状態

    /// <summary>
    /// Assigned in Start; removePost, shaffle and posting play their drop sounds through it.
    /// </summary>
    private SoundPlayer soundPlayer_;                                   // サウンドプレイヤー

    /// <summary>
    /// UIButton3D on this same object, cached in Awake; Start writes its DropMask and mouseClick
    /// turns off its dragging.
    /// </summary>
    private UIButton3D buttonCompornent;

    /// <summary>
    /// Post that holds this card, or null while the card sits on its parent base; assign it through
    /// PostObj so the transform parent follows.
    /// </summary>
    private CharacterConflatePost postObj_;                             // ポストオブジェクト
    private CharacterConflateBase parentBase_;                          // 親物
    private Deck2Back deckBack_;                                        // デッキバック
    private GameObject extendObj_;                                      // 拡張オブジェクト

    /// <summary>
    /// スキルレアメダルの表示閾値(レアリティがこの値を超えた場合に表示) 
    /// </summary>
    public static readonly int SkillRarityThreshold = 1;
    /// <summary>
    /// Snapshots behind the front and back sprites; Awake clears them and OnDestroy releases them
    /// together with the sprite textures.
    /// </summary>
    public RenderingSnapshot IsRendererTex_Foward{get;set;}
    public RenderingSnapshot IsRendererTex_Back{get;set;}
    /// <summary>
    /// ポスト状態か否か
    /// </summary>
    public bool IsPost{get;set;}
    /// <summary>
    /// ポストコンテナオブジェクト
    /// </summary>
    public CharacterConflatePost PostObj{
        get{return postObj_;}
        // Reparents the card to the new post, or back to ParentBase when null, then resets local
        // scale to one so the size is not inherited from the new parent; ParentBase must already
        // be set before null is assigned.
        set{
            postObj_ = value;
            if(value == null){
                transform.parent = ParentBase.transform;
            } else {
                transform.parent = postObj_.transform;
            }
            transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// 親オブジェクト
    /// </summary>
    public CharacterConflateBase ParentBase{
        get{return parentBase_;}
        set{parentBase_ = value;}
    }
    /// <summary>
    /// 拡張オブジェクト
    /// </summary>
    public GameObject ExtendObj{
        get{return extendObj_;}
        set{extendObj_ = value;}
    }

    /// <summary>
    /// Hides the rarity, reincarnation-soul and equip-disabled markers at creation;
    /// setSkillRarityView and setEquipDisabledView show the first and last again when they apply.
    /// </summary>
    void Awake() 
    {
        IsRendererTex_Foward = null;
        IsRendererTex_Back = null;
        // Must run before Start, which writes DropMask on this component, so the UIButton3D has to
        // exist on the object.
        buttonCompornent = GetComponent<UIButton3D>();

        if(null != skillRarity_)
        {
            skillRarity_.gameObject.active = false;
        }
        if(null != reincarSoul_)
        {
            Compatibility.setActive(reincarSoul_.gameObject, false);
        }
        if(null != equipDisabled_)
        {
            Compatibility.setActive(equipDisabled_.gameObject, false);
        }
    }

    void Start() {
        soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;

        // Bit of the IgnoreDropped layer; the inverted mask lets drops land on every other layer.
        // If the name is not found, NameToLayer gives -1 and C# masks the shift count, so the bit
        // becomes 1 << 31.
        int mask = (1 << LayerMask.NameToLayer("IgnoreDropped"));
        buttonCompornent.DropMask = ~mask;

        Vector3 localpos;
        // Badge offsets depend on the layout: Low puts the badges in one row at y = -16, and every
        // other layout uses the default offsets below.
        Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
        switch(layout) {
        case Configs.LayoutType.Low:
            localpos = timeBonus_.transform.localPosition;
            localpos.y = -16f;
            timeBonus_.transform.localPosition = localpos;

            localpos = tropClass_.transform.localPosition;
            localpos.x = -30f;
            localpos.y = -16f;
            tropClass_.transform.localPosition = localpos;

            localpos = afterBonus_.transform.localPosition;
            localpos.x = 30f;
            localpos.y = -16f;
            afterBonus_.transform.localPosition = localpos;

            // The rarity medal position depends on what the parent base holds; bases that are
            // neither Character nor Equip hide the medal.
            if(ParentBase.type == BaseType.Character)
            {
                localpos = skillRarity_.transform.localPosition;
                localpos.x = -40f;
                localpos.y = 85f;
                skillRarity_.transform.localPosition = localpos;
            }
            else if(ParentBase.type == BaseType.Equip)
            {
                localpos = skillRarity_.transform.localPosition;
                localpos.x = 40f;
                localpos.y = 60f;
                skillRarity_.transform.localPosition = localpos;
            }
            else
            {
                skillRarity_.gameObject.active = false;
            }

            break;
        default:
            localpos = timeBonus_.transform.localPosition;
            localpos.x = -35f;
            localpos.y = -16f;
            timeBonus_.transform.localPosition = localpos;

            localpos = tropClass_.transform.localPosition;
            localpos.x = -43f;
            localpos.y = -20f;
            tropClass_.transform.localPosition = localpos;

            localpos = afterBonus_.transform.localPosition;
            localpos.x = 37f;
            localpos.y = -27f;
            afterBonus_.transform.localPosition = localpos;

            // Same per-type placement as the Low branch; only the Character x differs (-45 instead
            // of -40).
            if(ParentBase.type == BaseType.Character)
            {
                localpos = skillRarity_.transform.localPosition;
                localpos.x = -45f;
                localpos.y = 85f;
                skillRarity_.transform.localPosition = localpos;
            }
            else if(ParentBase.type == BaseType.Equip)
            {
                localpos = skillRarity_.transform.localPosition;
                localpos.x = 40f;
                localpos.y = 60f;
                skillRarity_.transform.localPosition = localpos;
            }
            else
            {
                skillRarity_.gameObject.active = false;
            }

            break;
        }
        // Cached for mouseClick, which hands clicked post cards to the deck-back view.
        deckBack_ = Deck2Back.Instance;
    }

    private void OnEZDragDrop(EZDragDropParams parms) 
    {
        // The event may concern another dragged object; only drags of this card are handled.
        if(parms.dragObj.gameObject != gameObject) {
            return;
        }

        switch(parms.evt) {
        // Leaves a copy on the parent base while this card is dragged; createCopy does nothing for
        // a card that is already in a post.
        case EZDragDropEvent.Start:
            createCopy();
            break;
        case EZDragDropEvent.Success:
            break;
        case EZDragDropEvent.Canceled:
            Debug.Log("canceled");
            Debug.Log("ezanimater active = " + EZAnimator.instance.gameObject.active);
            Debug.Log("uimanager active = " + UIManager.instance.gameObject.active);
            // The parent's child colliders stay off while the cancelled card flies back, so
            // nothing can be dropped on it mid-flight; CanceledDone turns them on again.
            parentBase_.enableChildCollider(false);
            break;
        case EZDragDropEvent.CanceledDone:
            Debug.Log(" canceled done");
            // A card from the base got a copy at drag start and cancelling removes it; a card from
            // a post made no copy.
            if(!IsPost)
            {
                destroyCopy();
            }
            parentBase_.enableChildCollider(true);
            new WaitForEndOfFrame();
            break;
        case EZDragDropEvent.Done:
            // Resolve the drop target first, then let the deck react to the new placement.
            Dropped(parms);
            ParentBase.Deck.CardDragDroped(this);
            break;
        }
    }

    /// <summary>
    /// Chooses the action by drop target: a post gets posting, another card gets shaffle, and no
    /// target or any other object falls back to removePost. The chosen action's result is stored in
    /// DropHandled.
    /// </summary>
    private void Dropped(EZDragDropParams parms) 
    {
        if(parms.dragObj.gameObject != gameObject) {
            return;
        }

        GameObject dropTarget = parms.dragObj.DropTarget;
        if(dropTarget == null) {
            Debug.Log("dropTarget == null");
            removePost(parms);
            return;
        }
        
        // ポストと交換
        CharacterConflatePost postObj = dropTarget.GetComponent<CharacterConflatePost>();
        if(postObj != null) {
            Debug.Log(" Dropped post");
            parms.dragObj.DropHandled = posting(postObj, true);
            return;
        }

        // 自分や他のカード
        CharacterConflateFablic targetFablic = dropTarget.GetComponent<CharacterConflateFablic>();
        if(targetFablic != null) {
            Debug.Log(" Dropped card");
            parms.dragObj.DropHandled = shaffle(targetFablic, true);
            return;
        }
        Debug.Log("dropTarget other object");
        removePost(parms);
    }

    /// <summary>
    /// Only a card taken out of a non-leader post is sent home here; for a base card or a leader
    /// card this method changes nothing and leaves DropHandled as it was.
    /// </summary>
    private void removePost(EZDragDropParams parms) 
    {
        if(IsPost && !PostObj.IsLeader) {
            parms.dragObj.DropHandled = true;
            soundPlayer_.sePlay("se053");
            // After the post lets the card go, returnBase with fast false slides it home and calls
            // destroyCopy when the move completes.
            PostObj.returnFablic(this);
            returnBase(false);
        }
    }

    /// <summary>
    /// Exchanges this card with targetFablic when at least one of them sits in a post and both
    /// bases have the same type. Protected cards and the avatar's own character swap only in Make
    /// mode, and wild, power-up and skill-inheritance cards only in the modes listed for their
    /// kind. One of four placements follows: both posted swap posts, a posted self is replaced by
    /// the target, a multi-card target post takes this card too, or a single-card target post swaps
    /// its occupant out.
    /// </summary>
    public bool shaffle(CharacterConflateFablic targetFablic, bool setSound = true) 
    {
        if(!IsPost && !targetFablic.IsPost) {
            // どちらもポストにいない場合は入替不可
            return false;
        }
        if(targetFablic.ParentBase.type != ParentBase.type) {
            // タイプが違う
            return false;
        }

        if(targetFablic.parentBase_.type == BaseType.Character)
        {
            CharacterStatus targetsta = targetFablic.ParentBase.Status as CharacterStatus;
            // A protected target, or the character that is the avatar, blocks the exchange in
            // every mode but Make.
            if(targetsta.Protect || parentBase_.Deck.avatar_.AvatarId == (targetFablic.ParentBase.Status as CharacterStatus).Id)
            {
                if(parentBase_.Deck.preview_.NowDeckMode != DeckMode.Mode.Make)
                {
                    return false;
                }
            }

            // isMax starts true so ordinary cards pass; a special card passes only in a mode
            // listed for its kind, e.g. a power-up card outside Conflate returns false.
            bool isMax = true;
            if(DeckScene.checkWildCard(targetsta))
            {
                isMax = canMoveMode(DeckMode.Mode.Conflate_Evolution);
            }
            else if(DeckScene.checkPowerUpCard(targetsta))
            {
                isMax = canMoveMode(DeckMode.Mode.Conflate);
            }
            else if(DeckScene.checkSkilInheritancelCard(targetsta))
            {
                isMax = canMoveMode(DeckMode.Mode.Conflate_Skill);
            }
            if(!isMax)
            {
                return false;
            }
        }
        else if(targetFablic.parentBase_.type == BaseType.Equip)
        {
            EquipStatus targetsta = targetFablic.ParentBase.Status as EquipStatus;
            if(targetsta.Protect)
            {
                if(parentBase_.Deck.preview_.NowDeckMode != DeckMode.Mode.Make)
                {
                    return false;
                }
            }

            bool isMax = true;
            if(DeckScene.checkWildCard(targetsta))
            {
                // Equip wild cards pass in either equip evolution or reincarnation mode.
                isMax = canMoveMode(DeckMode.Mode.EquipConflate_Evolution, DeckMode.Mode.Conflate_Reincarnation);
            }
            else if(DeckScene.checkPowerUpCard(targetsta))
            {
                isMax = canMoveMode(DeckMode.Mode.EquipConflate);
            }
            else if(DeckScene.checkSkilInheritancelCard(targetsta))
            {
                isMax = canMoveMode(DeckMode.Mode.Conflate_Skill);
            }
            if(!isMax)
            {
                return false;
            }
        }
        CharacterConflatePost targetPost = targetFablic.PostObj;
        CharacterConflatePost myPost = PostObj;
        // Both scales are one, so every card ends the move at normal size.
        Vector3 endScale = Vector3.one;
        Vector3 startScale = Vector3.one;

        // 双方ポストの場合
        if(IsPost && targetFablic.IsPost) {
            // 相互コンテナ変更
            myPost.returnFablic(this);
            // Both cards leave their posts before either is added to the other, so neither post
            // still holds its old card when the new one arrives.
            targetPost.returnFablic(targetFablic);
            myPost.AddFablic(targetFablic);
            targetPost.AddFablic(this);

            // Each card animates to the other's former post.
            targetFablic.changeMove(myPost.transform.position, startScale, false);
            changeMove(targetPost.transform.position, endScale, false);
            if(setSound) {
                soundPlayer_.sePlay("se052");
            }
            return true;
        }

        Vector3 pos;
        // 自分がポストの場合
        if(IsPost) {
            // コンテナに入れられるかのチェック
            if(!myPost.canSetFablic(targetFablic.ParentBase.Status)) {
                return false;
            }
            // The slot position is read before this card leaves it, and the target then takes that
            // slot.
            pos = PostObj.transform.position;
            // The target comes from its base, so a copy is left there, as at a drag start.
            targetFablic.createCopy();
            myPost.returnFablic(this);
            myPost.AddFablic(targetFablic);
            
            targetFablic.changeMove(pos, startScale, false);
            returnBase(false);
            if(setSound) {
                soundPlayer_.sePlay("se052");
            }
            return true;
        }

        // ターゲットがポストの場合
        if(!targetPost.OneCharacter) {
            // コピーを入れcopyをtargetPostの隣に置く
            targetPost.AddFablic(this);
            // A post that takes several cards simply adds this one next to the card already there.
            soundPlayer_.sePlay("se051");
            pos = targetFablic.PostObj.transform.position;

            // Moves the card already in the post 0.01 units along z, so the arriving card at the
            // same position is separated from it in depth.
            targetFablic.transform.position += Vector3.forward * 0.01f;

            changeMove(pos, endScale, false);
            return true;
        }

        // ターゲットコンテナに入れられるかのチェック
        if(!targetPost.canSetFablic(ParentBase.Status)) {
            return false;
        }

        // Single-card post: keep its position, swap the occupant out for this card, and send the
        // old occupant home.
        pos = targetFablic.PostObj.transform.position;
        targetPost.returnFablic(targetFablic);
        targetPost.AddFablic(this);

        changeMove(pos, endScale, false);
        targetFablic.returnBase(false);
        if(setSound) {
            soundPlayer_.sePlay("se052");
        }

        return true;
    }

    /// <summary>
    /// Places this card in postObj, leaving any previous post first. It fails on a null post, a
    /// full single-card post, a base type different from the post's, a move out of a leader post,
    /// or the post the card already holds; a card coming from its base must also pass canSetFablic.
    /// On success the card snaps to the post's position without animation.
    /// </summary>
    public bool posting(CharacterConflatePost postObj, bool setSound) {
        if(null == postObj) {
            return false;
        }
        if((postObj.OneCharacter && postObj.PostCharacterList.Count > 0) ||
           parentBase_.type != postObj.baseType /*no timing*/) {
            return false;
        }
        if(PostObj != null) {
            if(PostObj.IsLeader || PostObj == postObj) {
                return false;
            }
        }
        if(PostObj == null) {
            if(!postObj.canSetFablic(parentBase_.Status)) {
                return false;
            }
        }
        else {
            // canSetFablic is consulted only for a card coming from its base; a card moving
            // between posts is removed from the old post here.
            PostObj.returnFablic(this);
        }
        if(setSound) {
            soundPlayer_.sePlay("se051");
        }
        // ポスティング
        postObj.AddFablic(this);
        transform.position = postObj.transform.position;
        return true;
    }

    // fast=速度優遇フラグ
    public void returnBase(bool fast) {
        // Sends the card to its parent base. With fast true it snaps there at full scale and the
        // copy is removed at once; with fast false it animates over 0.2 s and changeMove removes
        // the copy when the move ends.
        if(IsPost) {
            PostObj.returnFablic(this);
        }
        if(parentBase_ != null) {
            if(fast) {
                transform.position = parentBase_.transform.position;
                // Stops a running scale-down so it cannot shrink the card after it is restored;
                // the coroutine was started by name, so it is stopped by the same string.
                StopCoroutine("fallScaleDown");
                transform.localScale = Vector3.one;
                parentBase_.enableChildCollider(true);
                destroyCopy();
            
            }else {
                StopCoroutine("fallScaleDown");
                changeMove(parentBase_.transform.position, Vector3.one, true);
                parentBase_.enableChildCollider(true);
            }
        }
    }

    /// <summary>
    /// Position and scale use the same duration so both finish together; with destroycopy true,
    /// iTween calls destroyCopy on this object when the move ends.
    /// </summary>
    public void changeMove(Vector3 pos, Vector3 scale, bool destroycopy) {
        if(destroycopy) {                   // iTweenコピー削除
            iTween.MoveTo(gameObject, iTween.Hash("x",pos.x, "y", pos.y, "z", pos.z, "time", dobleClickTime_, "oncomplete", "destroyCopy", "easetype", iTween.EaseType.easeOutExpo));
        } else {
            iTween.MoveTo(gameObject, iTween.Hash("x",pos.x, "y", pos.y, "z", pos.z, "time", dobleClickTime_, "easetype", iTween.EaseType.easeOutExpo));
        }
        iTween.ScaleTo(gameObject, scale, dobleClickTime_);
    }

    // 親が破棄される処理
    public void destroyCopy() {
        // Delegates to the parent base, so parentBase_ must be set; it is called directly and as
        // iTween's oncomplete target.
        parentBase_.removeFablic();
    }

    // 複製を作る　戻り値は複製した情報
    public CharacterConflateFablic createCopy() {
        // Cards already in a post never make a copy, so callers get null for them.
        if(IsPost)
        {
            return null;
        }
        return parentBase_.copyFablic(); 
    }

    void OnDestroy()
    {
        // Each snapshot is released once and set to null, and its texture is taken off the
        // sprite's material so the material no longer references it.
        if(IsRendererTex_Back != null)
        {
            IsRendererTex_Back.release(); 
            IsRendererTex_Back = null;
            if(backSprite_ != null)
            { 
                backSprite_.renderer.material.mainTexture = (UnityEngine.Texture)null; 
            } 
        }
                    
        if(IsRendererTex_Foward != null)
        {
            IsRendererTex_Foward.release(); 
            IsRendererTex_Foward = null;
            if(fowardSprite_ != null)
            {
                fowardSprite_.renderer.material.mainTexture = (UnityEngine.Texture)null; 
            } 
        }
    }

    /// <summary>
    /// ポストのカードをクリックしたときの処理
    /// </summary>
    public void mouseClick() 
    {
        // Clicks only matter for cards in a post; the deck is told first, and then dragging is
        // turned off for this button.
        if(!IsPost)
        { 
            return; 
        }
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        ParentBase.Deck.ClickCardFablic(this);

        buttonCompornent.isDraggable = false;

        // Character, Tactics and Equip cards are handed on to the deck-back view.
        if(ParentBase.type == BaseType.Character 
            || ParentBase.type == BaseType.Tactics
            || ParentBase.type == BaseType.Equip)
        {
            deckBack_.onClickCharacterConflateFablic(this);
        }
    }

    /// <summary>
    /// カードがドラッグできるか
    /// </summary>
    public bool cardDraggable()
    {
        // Tactics cards pass at once. Otherwise Storage mode needs CanMove, a special card needs
        // one of its listed modes, a protected card needs Make or Storage, and the avatar's
        // character needs Make. Example: a protected power-up equip in Sale mode passes the
        // power-up check, fails the protection check and returns false.
        if(ParentBase.type == BaseType.Tactics)
        {
            return true;
        }
        if(ParentBase.Deck.mode_.mode == DeckMode.Mode.Storage) 
        {
            if(!(ParentBase.Deck.mode_.storage_ as DeckStorage).CanMove) 
            {
                return false;
            }
        }

        DeckScene deck = ParentBase.Deck;
        // Any status that is not an EquipStatus goes to the character branch below.
        EquipStatus targetSta = ParentBase.Status as EquipStatus;
        if(targetSta != null)
        {
            bool isMax = true;
            if(DeckScene.checkWildCard(targetSta))
            {
                isMax = canMoveMode(DeckMode.Mode.EquipConflate_Evolution, DeckMode.Mode.Conflate_Reincarnation, DeckMode.Mode.Sale, DeckMode.Mode.Storage);
            }
            else if(DeckScene.checkPowerUpCard(targetSta))
            {
                isMax = canMoveMode(DeckMode.Mode.EquipConflate, DeckMode.Mode.Sale, DeckMode.Mode.Storage);
            }
            if(!isMax)
            {
                return false;
            }

            if(targetSta.Protect)
            {
                return canMoveMode(DeckMode.Mode.Make, DeckMode.Mode.Storage);
            }
        }
        else
        {
            CharacterStatus targetChrSta = ParentBase.Status as CharacterStatus;
            bool isMax = true;
            if(DeckScene.checkWildCard(targetChrSta))
            {
                isMax = canMoveMode(DeckMode.Mode.Conflate_Evolution, DeckMode.Mode.Conflate_Reincarnation, DeckMode.Mode.Sale, DeckMode.Mode.Storage);
            }
            else if(DeckScene.checkPowerUpCard(targetChrSta))
            {
                isMax = canMoveMode(DeckMode.Mode.Conflate, DeckMode.Mode.Sale, DeckMode.Mode.Storage);
            }
            else if(DeckScene.checkSkilInheritancelCard(targetChrSta))
            {
                isMax = canMoveMode(DeckMode.Mode.Conflate_Skill, DeckMode.Mode.Sale, DeckMode.Mode.Storage);
            }
            if(!isMax)
            {
                return false;
            }

            // The avatar's own character is tested before protection, so it is draggable only in
            // Make, even if protected.
            if(deck.avatar_.AvatarId == targetChrSta.Id)
            {
                return canMoveMode(DeckMode.Mode.Make);
            }

            if(targetChrSta.Protect)
            {
                return canMoveMode(DeckMode.Mode.Make, DeckMode.Mode.Storage);
            }
        }

        // A card that passes every mode check is still refused while it sits in a
        // CharacterConflateBase post.
        if(IsPost && PostObj.Type == PostType.CharacterConflateBase)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when the deck's current mode equals any of the given modes; an empty list gives false.
    /// Example: in Storage mode, canMoveMode(Make, Storage) returns true at the second entry.
    /// </summary>
    private bool canMoveMode(params DeckMode.Mode[] mode)
    {
        DeckMode.Mode deckmode = ParentBase.Deck.mode_.mode;
        for(int i = 0; i < mode.Length; i++)
        {
            if(mode[i] == deckmode)
            {
                return true;
            }
        }
        return false;
    }

    public void onScaleDown() 
    {
        // Started by name so returnBase can stop it with StopCoroutine(string).
        StartCoroutine("fallScaleDown");
    }
    /// <summary>
    /// Shrinks the card from its current scale to zero over 0.5 s with the parent's child colliders
    /// off, then turns them on again. The lerp factor is the clamped elapsed time over 0.5, so at
    /// 0.25 s the card is half its starting size; the loop ends on the first frame after 0.5 s,
    /// when the scale is already zero.
    /// </summary>
    private IEnumerator fallScaleDown() 
    {
        float accumurateTime_ = 0f;

        parentBase_.enableChildCollider(false);
        Vector3 scale = transform.localScale;
        while(true) {
            transform.localScale = Vector3.Lerp(scale, Vector3.zero, Mathf.Clamp(accumurateTime_, 0f, 0.5f) / 0.5f);
            if(accumurateTime_ > 0.5f) {
                parentBase_.enableChildCollider(true);
                yield break;
            }
            accumurateTime_ += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Runs posting's checks without moving the card or playing a sound, so a post can be tested
    /// beforehand; postObj must be non-null here.
    /// </summary>
    public bool canSetPost(CharacterConflatePost postObj)
    {
        if((postObj.OneCharacter && postObj.PostCharacterList.Count > 0) ||
           parentBase_.type != postObj.baseType /*no timing*/) {
            return false;
        }
        if(PostObj != null) {
            if(PostObj.IsLeader || PostObj == postObj) {
                return false;
            }
        }
        if(PostObj == null) {
            if(!postObj.canSetFablic(parentBase_.Status)) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Like canSetPost, except that the card's current post counts as a valid target, so posting
    /// again to the same post returns true; leader posts still refuse.
    /// </summary>
    public bool canSetPostSame(CharacterConflatePost postObj)
    {
        if((postObj.OneCharacter && postObj.PostCharacterList.Count > 0) 
            || parentBase_.type != postObj.baseType)
        {
            return false;
        }
        if(PostObj != null && PostObj.IsLeader)
        {
            return false;
        }
        if(PostObj == null && !postObj.canSetFablic(parentBase_.Status))
        {
            return false;
        }
        return true;
    }

    public bool canDragCard()
    {
        if(!cardDraggable())
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// cardDraggable skips its own post check on its Tactics, protected and avatar paths, so this
    /// repeated test still refuses those cards when they sit in a CharacterConflateBase post.
    /// </summary>
    public bool canConflateLeaf()
    {
        if(!cardDraggable())
        {
            return false;
        }
        if(IsPost && PostObj.Type == PostType.CharacterConflateBase)
        {
            return false;
        }
        return true;
    }
    public bool canEvolutionLeaf()
    {
        if(!cardDraggable())
        {
            return false;
        }
        if(IsPost && PostObj.Type == PostType.CharacterConflateBase)
        {
            return false;
        }
        return true;
    }
    public bool canSkillLeaf()
    {
        if(!cardDraggable())
        {
            return false;
        }
        if(IsPost && PostObj.Type == PostType.CharacterConflateBase)
        {
            return false;
        }
        return true;
    }
    public bool canSale()
    {
        if(!cardDraggable())
        {
            return false;
        }
        if(IsPost && PostObj.Type == PostType.CharacterConflateBase)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Item use asks only cardDraggable, with no extra post check.
    /// </summary>
    public bool canItem()
    {
        if(!cardDraggable())
        {
            return false;
        }
        return true;
    }
    public bool canStorage()
    {
        if(!cardDraggable())
        {
            return false;
        }
        if(IsPost && PostObj.Type == PostType.CharacterConflateBase)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The equip variants refuse a card sitting in an EquipDeck post instead of a
    /// CharacterConflateBase post.
    /// </summary>
    public bool canEquipConflateLeaf()
    {
        if(!cardDraggable())
        {
            return false;
        }
        if(IsPost && PostObj.Type == PostType.EquipDeck)
        {
            return false;
        }
        return true;
    }
    public bool canEquipEvolutionLeaf()
    {
        if(!cardDraggable())
        {
            return false;
        }
        if(IsPost && PostObj.Type == PostType.EquipDeck)
        {
            return false;
        }
        return true;
    }
    public bool canEquipSale()
    {
        if(!cardDraggable())
        {
            return false;
        }
        if(IsPost && PostObj.Type == PostType.EquipDeck)
        {
            return false;
        }
        return true;
    }

    // スキルレアメダルを表示するか
    public static bool isSkillRare(int rarity)
    {
        // With the threshold at 1, a rarity of 2 or more shows the medal; 1, 0 and the -1 used for
        // no skills do not.
        return SkillRarityThreshold < rarity;
    }

    // スキルの中で最大のレアリティを取得
    private int getSkillMaxRarity(Skill[] skill)
    {
        // -1 remains the result for a null or empty array, or for a base type with no rarity table
        // below.
        int retRar = -1;
        if(skill != null)
        {
            foreach(Skill skl in skill)
            {
                // Character and Storage bases read the character skill table, Equip bases the
                // equip skill table, and other types leave the value as it is. Example: skill
                // rarities 1 and 3 give 3.
                if(ParentBase.type == BaseType.Character || ParentBase.type == BaseType.Storage)
                {
                    retRar = Mathf.Max(retRar, Singleton<SkillTableAccessor>.Instance.getRarity(skl.id_));
                }
                else if(ParentBase.type == BaseType.Equip)
                {
                    retRar = Mathf.Max(retRar, Singleton<EquipSkillTableAccessor>.Instance.getRarity(skl.id_));
                }
            }
        }
        return retRar;
    }

    // スキルレアリティに合わせたスキルレアメダル
    private void setSkillRarityView(int rarity)
    {
        // The card's own medal and the medal on its stock base get the same visibility.
        if(null != skillRarity_)
        {
            Compatibility.setActive(skillRarity_.gameObject, isSkillRare(rarity));
        }

        // The stock object may carry either base component; each one present that has a medal is
        // updated.
        GameObject stockObj = ParentBase.StockBaseObj;
        if(null != stockObj)
        {
            Deck2StockBase stockdk = stockObj.GetComponent<Deck2StockBase>();
            if(null != stockdk && null != stockdk.skillRarity_)
            {
                stockdk.skillRarity_.gameObject.active = isSkillRare(rarity);
            }

            Deck2EquipBase stockeq = stockObj.GetComponent<Deck2EquipBase>();
            if(null != stockeq && null != stockeq.skillRarity_)
            {
                stockeq.skillRarity_.gameObject.active = isSkillRare(rarity);
            }
        }
    }

    public void setSkillRarityView(Skill[] skill)
    {
        // A null array maps to -1, which hides the medal.
        setSkillRarityView( (null == skill) ? -1 : getSkillMaxRarity(skill) );
    }

    public void updateSkillRarityView()
    {
        if(null != ParentBase)
        {
            // Each status kind supplies its own skill array; a status of neither kind leaves the
            // medals as they are.
            CharacterStatus chrSta = ParentBase.Status as CharacterStatus;
            if(chrSta != null)
            {
                setSkillRarityView(chrSta.Skill);
            }
            EquipStatus eqpSta = ParentBase.Status as EquipStatus;
            if(eqpSta != null)
            {
                setSkillRarityView(eqpSta.Skill);
            }
        }
    }

    // スキルレアリティからクリップ名称を取得
    public static string getSkillRarityClip(int rarity)
    {
        // Chooses the clip name by the same threshold as the medal.
        return isSkillRare(rarity) ? "rarity" : "lv";
    }

    // 装備を装着可能かの表示
    public void setEquipDisabledView(CharacterStatus cs)
    {
        // The marker shows only for an equip card in a post whose EquipGrade exceeds cs.Grade,
        // e.g. a grade 3 equip for a grade 2 character. Cards outside posts, non-equip cards and a
        // null character hide it, and a status that is not an EquipStatus leaves it as it is.
        if(null != equipDisabled_)
        {
            if(IsPost)
            {
                if(parentBase_.type != BaseType.Equip || null == cs)
                {
                    Compatibility.setActive(equipDisabled_.gameObject, false);
                }
                else
                {
                    EquipStatus es = parentBase_.Status as EquipStatus;
                    if(null != es)
                    {
                        bool disabled = es.EquipGrade > cs.Grade;
                        Compatibility.setActive(equipDisabled_.gameObject, disabled);
                    }
                }
            }
            else
            {
                Compatibility.setActive(equipDisabled_.gameObject, false);
            }
        }
    }
}
