/*
 * Sets up an attack deck panel: it creates the posts and hooks a change callback on each
 * character, tactics and equipment post so the status, cost and equipment state refresh. Character
 * posts also manage an after-bonus. When the base recorded for a post in afterBonusBases_ no
 * longer sits there, its AfterBonus is stashed in eraseBonusList_ and zeroed. Putting that base
 * back restores the stashed value. afterBonusChange makes such removals final, and Update shows
 * the attention object while any after-bonus entry remains. settingPostObject must run before any
 * callback fires, because it creates eraseBonusList_.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckPostPanelAttack : DeckPostPanel
{
		// Inspector
		public BattleCost	costObj_;
		public bool			isLeader_;

		public GameObject	attention_;
		
		// メンバー
		Dictionary<CharacterConflateBase, int> eraseBonusList_;

		/// <summary>
		/// True while at least one post still has a recorded after-bonus base; Update polls this
		/// every frame.
		/// </summary>
		public bool IsAfterBonusAttention
		{
				get	{	return (afterBonusBases_.Count != 0);	}
		}

		// Use this for initialization
		private void Start ()
		{
				// Low layout puts the attention sprite at x 242 with width 605, and any other
				// layout at x 262 with width 655; y is 123 and height 36 in both.
				var attentionSprite = attention_.GetComponent<SimpleSprite>();
				Vector3	localPos = attentionSprite.transform.localPosition;

				switch (ServiceLocator<Configs>.Instance.Layout)
				{
				case Configs.LayoutType.Low:
						localPos.x	= 242;
						localPos.y	= 123;
						attentionSprite.SetSize(605, 36);
						break;
				default:
						localPos.x	= 262;
						localPos.y	= 123;
						attentionSprite.SetSize(655, 36);
						break;
				}

				attentionSprite.transform.localPosition	= localPos;
		
				var attentionText = attention_.GetComponentInChildren<SpriteText>();
				localPos		= attentionText.transform.localPosition;
				// Only y is reset, so the text keeps its horizontal offset but sits vertically at
				// the sprite's origin.
				localPos.y		= 0;
				attentionText.transform.localPosition	= localPos;
		}

		// ポストを作る関数
		public override void settingPostObject ()
		{
				// A fresh dictionary drops any values stashed before a rebuild, so a later restore
				// cannot bring them back.
				eraseBonusList_	= new Dictionary<CharacterConflateBase, int>();

				createPost();
				// The leader flag comes from the inspector field isLeader_, so an attack panel may
				// have no leader post at all.
				CharacterPosts_[CharacterPosts_.Count - 1].IsLeader = isLeader_;		// 一番後ろのポストを大将ポストとして扱う

				autoSetSeName_ = "se054";

				foreach (CharacterConflatePost post in CharacterPosts_)
				{
						post.setSettingJudge(delegate(CardStatus status, CharacterConflatePost judgePost)
															{ return postJudge(status, judgePost);});

						post.setCallback(delegate(CharacterConflatePost changeingPost)
									{
											setDeckCharacterStatusParam();
											isFablicChange();
											// Slots with no recorded after-bonus base skip the
											// bonus bookkeeping below, but still run
											// updateEquipDisabled.
											if(afterBonusBases_ == null || afterBonusBases_.Count == 0)	{ updateEquipDisabled(); return; }
											if (afterBonusBases_.ContainsKey(changeingPost) == false)		{ updateEquipDisabled(); return; }

											// Zero the bonus if the post was emptied or now holds
											// another base. Example: a base with AfterBonus 30 is
											// swapped out, so 30 is stored and its status set to
											// 0. When the same base returns to the post, the else
											// branch writes 30 back and drops the entry.
											if (changeingPost.PostCharacterList.Count == 0 ||
												afterBonusBases_[changeingPost] != changeingPost.PostCharacterList[0].ParentBase)
											{
													CharacterConflateBase	bonusBase		= afterBonusBases_[changeingPost];
													// Skips bases already zeroed, so a second change
													// cannot overwrite the stored value with 0.
													if (eraseBonusList_.ContainsKey(bonusBase) == false)
													{
															int						bonus	= ((CharacterStatus)bonusBase.Status).AfterBonus;
															eraseBonusList_.Add(bonusBase, bonus);
						
															CharacterStatus	bonusStatus	= (CharacterStatus)bonusBase.Status;
															bonusStatus.AfterBonus		= 0;
															afterBonusBases_[changeingPost].eraseAfterBonus(bonusStatus);
													}
											}
											else
											{
													if (eraseBonusList_.ContainsKey(afterBonusBases_[changeingPost]))
													{
															CharacterConflateBase	bonusBase		= afterBonusBases_[changeingPost];
															CharacterStatus	bonusStatus	= (CharacterStatus)bonusBase.Status;
															bonusStatus.AfterBonus		= eraseBonusList_[bonusBase];
															bonusBase.setAfterBonusStatus(bonusStatus);
															eraseBonusList_.Remove(bonusBase);
													}
											}
		
											// Runs on every path, including the early returns
											// above.
											updateEquipDisabled();
									});
				}

				// Tactics changes only call isFablicChange; they do not touch the status or cost
				// display.
				foreach (CharacterConflatePost post in TacticsPosts_)
				{
						post.setCallback(delegate(CharacterConflatePost changeingPost)
									{
											isFablicChange();
									});
				}

				int	index	= 0;
				foreach (CharacterConflatePost post in EquipPosts_)
				{
						post.setCallback(delegate(CharacterConflatePost changeingPost)
								{
										isFablicChange();
										updateEquipDisabled();
								});

						// index counts equipment posts from 0, so each post gets its own selecting
						// object.
						post.settingObj_ = createPostSelectingObj(index++);
				}
		}

		// キャラポストのステータス表示
		public override void setDeckCharacterStatusParam()
		{
				base.setDeckCharacterStatusParam();

				// コストの設定
				List<int>		grade		= new List<int>();
				List<int>		level		= new List<int>();
				foreach (CharacterConflatePost post in CharacterPosts_)
				{
						if (post.PostCharacterList.Count == 0)	continue;

						grade.Add(((CharacterStatus)post.PostCharacterList[0].ParentBase.Status).Grade);
						level.Add(((CharacterStatus)post.PostCharacterList[0].ParentBase.Status).Level);
				}
				costObj_.setUp(1, grade.ToArray(), level.ToArray());
				
				switch (ServiceLocator<Configs>.Instance.Layout)
				{
				case Configs.LayoutType.Low:
						// The cost display sits 142 units below the origin on the Low layout and
						// 150 below on others.
						costObj_.transform.localPosition	= Vector3.zero + Vector3.down * 120 + Vector3.down * 22;
						break;
				default:
						costObj_.transform.localPosition	= Vector3.zero + Vector3.down * 120 + Vector3.down * 30;
						break;
				}
		}
	
		public override void changeCharacter()
		{
				base.changeCharacter();
		}

		public override void changeTactics()
		{
				base.changeTactics();
		}

		public override void changeEquip()
		{
				base.changeEquip();
		}

		protected override int getUpperDelegate(CardStatus base1, CardStatus base2)
		{
				// Descending by Atk: a positive difference means base2 is stronger and returns 1,
				// so base2 sorts first. Example: Atk 100 vs 150 gives comp 50, so the result is 1.
				long	comp	= ((CharacterStatus)base2).Atk - ((CharacterStatus)base1).Atk;
				int		ret		= 0;

				// 降順
				if (comp < 0)		ret = -1;
				else if (comp > 0)	ret = 1;

				return ret;
		}

		public override string getDeckCharacterError()
		{
				bool						isAllEmpty	= true;
				// isAllEmpty turns false at the first occupied post. An empty leader then reports
				// allEmptyError_ only if no post before it is filled, and nonGeneralError_
				// otherwise. Example: posts [empty, filled, empty leader] give nonGeneralError_.
				for (int i = 0; i < CharacterPosts_.Count; i++)
				{
						bool	isEmpty = true;
						if (CharacterPosts_[i].PostCharacterList.Count != 0)
						{
								isEmpty		= false;
								if (isAllEmpty == true)	isAllEmpty = false;
						}

						if (CharacterPosts_[i].IsLeader == true && isEmpty == true)
						{
								if (isAllEmpty == true)	return allEmptyError_;
								else					return nonGeneralError_;
						}
				}

				// 基本的にはDeckPostのエラーを使う
				return base.getDeckCharacterError();
		}

		/// <summary>
		/// Permanently drops the after-bonus of every base no longer in its recorded post. The loop
		/// walks CharacterPosts_, not the dictionary, so removing entries inside it does not
		/// disturb the iteration.
		/// </summary>
		public void afterBonusChange()
		{
				if (afterBonusBases_.Count == 0)	return;
				foreach (CharacterConflatePost post in CharacterPosts_)
				{
						if (afterBonusBases_.ContainsKey(post) == false)	continue;

						if (post.PostCharacterList.Count == 0 || afterBonusBases_[post] != post.PostCharacterList[0].ParentBase)
						{
								CharacterStatus bonusStatus			= (CharacterStatus)afterBonusBases_[post].Status;
								bonusStatus.AfterBonus				= 0;
								afterBonusBases_[post].eraseAfterBonus(bonusStatus);
								afterBonusBases_.Remove(post);

								// Also removes the bonus by status Id from the DeckScene found on
								// the object named "deck".
								GameObject.Find("deck").GetComponent<DeckScene>().DeckBonus.Remove(bonusStatus.Id);
						}
				}
		}

		void Update()
		{
				var	showAttention	= IsAfterBonusAttention;

				// Returns early when the state already matches, so the recursive activation runs
				// only on a change.
				if (showAttention == attention_.active)		return;

				if (showAttention)	attention_.SetActiveRecursively(true);
				else	attention_.SetActiveRecursively(false);
		}

		// 後付ボーナスウィンドウの表示状態を返す
		public override bool afterBonusWindow()
		{
				// Uses the same condition as IsAfterBonusAttention.
				return (afterBonusBases_.Count != 0);
		}
}
