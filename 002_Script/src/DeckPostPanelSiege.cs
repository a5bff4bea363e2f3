/*
 * Sets up a siege deck panel. After creating the posts, it repositions them around the post name
 * markers, placing the real marker after the dontPostNameObj_ markers. It puts a "dontPost2"
 * overlay under every other sibling marker. isAttack_ chooses between plain tactics callbacks and
 * the defence-style tactics message. The cost display is computed from the first character post
 * only, in the Siege category.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckPostPanelSiege : DeckPostPanel
{
		// Inspector
		public BattleCost	costObj_;
		public SpriteText	tacticsMsg;
		public bool			isAttack_;
		public SpriteText	attentionText_;

		// 移動先指定ポストの計算に使う、もう一つのポストの位置格納用
		public List<GameObject> dontPostNameObj_;

		/// <summary>
		/// Write-only; sets or clears the leader flag on the last character post.
		/// </summary>
		public bool IsEntry
		{
				set	{	this.CharacterPosts_[this.CharacterPosts_.Count - 1].IsLeader = value;	}
		}

		// ポストを作る関数
		public override void settingPostObject()
		{
				Vector3	pos = attentionText_.gameObject.transform.localPosition;
				pos.x		= 80;
				pos.y		= 40;
				attentionText_.gameObject.transform.localPosition	= pos;
			
				createPost();
			
				// ここからは全体にかかる移動先指定方法の変更
				if (this.postNameObj_.Count != 0)
				{
						// ポストの全幅
						float	wholeWidth	= 0;

						switch (ServiceLocator<Configs>.Instance.Layout)
						{
						case Configs.LayoutType.Low:	wholeWidth = 120;	break;
						default:	wholeWidth = 130;	break;
						}

						// Y座標の位置を変更
						pos	 = postNameObj_[0].transform.localPosition;
						pos.x	 = 4 * wholeWidth;
						pos.y	 = 120;
						postNameObj_[0].transform.localPosition	= pos;

						if (CharacterPosts_.Count != 0)
						{				
								// The first character post is placed in world space 120 units
								// below the first marker.
								CharacterPosts_[0].transform.position = postNameObj_[0].transform.position + (Vector3.down * 120);
						}
						
						
						for (int i = 0; i < dontPostNameObj_.Count; ++i )
						{
								pos = dontPostNameObj_[i].transform.localPosition;
								pos.x = i * wholeWidth;
								pos.y	 = 120;
								dontPostNameObj_[i].transform.localPosition	= pos;
						}

						// A single tactics post goes 12 left of the first marker and 180 below it.
						// With several, post i goes 12 right of dontPostNameObj_[i]; posts beyond
						// that list fall back to the first marker.
						if (TacticsPosts_.Count == 1)
						{
								pos = TacticsPosts_[0].transform.position;
								Vector3	markerPos = postNameObj_[0].transform.position;
								pos.x	= markerPos.x - 12;
								pos.y	= markerPos.y - 120 - 60;
								TacticsPosts_[0].transform.position = pos;
						}
						else
						{
								for (int i = 0; i < TacticsPosts_.Count; ++i)
								{
										if (i < dontPostNameObj_.Count)
										{
												pos = TacticsPosts_[i].transform.position;
												Vector3	markerPos = dontPostNameObj_[i].transform.position;
												pos.x	= markerPos.x + 12;
												pos.y	= markerPos.y - 120 - 60;
												TacticsPosts_[i].transform.position = pos;
										}
										else
										{
												pos = TacticsPosts_[i].transform.position;
												Vector3	markerPos = postNameObj_[0].transform.position;
												pos.x	= markerPos.x + 12;
												pos.y	= markerPos.y - 120 - 60;
												TacticsPosts_[i].transform.position = pos;
										}
								}
						}
						
						// ダミーポスト生成
						Transform	parent	= postNameObj_[0].transform.parent;
						// Every sibling of the first marker that is not in postNameObj_ gets an
						// overlay 120 units below it, parented to that sibling.
						for (int i = 0, n = parent.GetChildCount(); i < n; ++i)
						{
								Transform	child	= parent.GetChild(i);

								if (postNameObj_.Contains(child.gameObject) == true)	continue;

								GameObject nonPostObj	= (GameObject)Object.Instantiate(SceneResources.load<GameObject>("dontPost2"));
								nonPostObj.transform.position = child.position + (Vector3.down * 120);
								nonPostObj.transform.parent = child;
						}		
				}

				// 大戦ポスト追加
				foreach (CharacterConflatePost post in CharacterPosts_)
				{
						
						post.setSettingJudge(delegate(CardStatus status, CharacterConflatePost judgePost)
															{ return postJudge(status, judgePost);});

						post.setCallback(delegate(CharacterConflatePost changeingPost)
									{
											setDeckCharacterStatusParam();
											isFablicChange();
											updateEquipDisabled();
									});
				}

				// 大戦のとき装備ポストコールバックを増やす
				int	index	= 0;
				foreach (CharacterConflatePost post in EquipPosts_)
				{
						post.setCallback(delegate(CharacterConflatePost changeingPost)
								{
										isFablicChange();
										updateEquipDisabled();
								});

						post.settingObj_ = createPostSelectingObj(index++);
				}

				if (isAttack_ == true)
				{
						// 戦術ポストコールバックを増やす
						foreach (CharacterConflatePost post in TacticsPosts_)
						{
								post.setCallback(delegate(CharacterConflatePost changeingPost)
											{
													isFablicChange();
											});
						}
				}
				else
				{
						// Defence mode requires at least one tactics post, since TacticsPosts_[0]
						// is read.
						tacticsMsg.Text	= Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_DEFENCE_TACTICS_NONE");
	
						CharacterConflatePost post	= TacticsPosts_[0];
						{
								post.setCallback(delegate(CharacterConflatePost changeingPost)
											{
													isFablicChange();
													
													if (post.PostCharacterList.Count > 0)
													{
															string	msg	= Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_DEFENCE_TACTICS_STAND");
															this.tacticsMsg.Text = msg;
													}
													else
													{
															this.tacticsMsg.Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_DEFENCE_TACTICS_NONE");;
													}
											});
						}
				}
		}

		public override void changeCharacter()
		{
				// The null check lets panels without a message object use the same tab switching.
				if (tacticsMsg != null)
				{
						tacticsMsg.gameObject.SetActiveRecursively(false);
				}
				
				base.changeCharacter();
		}

		public override void changeTactics()
		{
				if (tacticsMsg != null)
				{
						tacticsMsg.gameObject.SetActiveRecursively(true);
				}
				
				base.changeTactics();
		}

		public override string getDeckCharacterError()
		{
				// 基本的にはDeckPostのエラーを使う
				return base.getDeckCharacterError();
		}

		// キャラポストのステータス表示
		public override void setDeckCharacterStatusParam()
		{				
				base.setDeckCharacterStatusParam();

				// Without a cost object, only the base status display is refreshed.
				if (costObj_ == null)	return;

				// コストの設定
				int	lv		= 0;
				int	grade	= 0;
				// Only the first character post counts; when it is empty, grade and level stay 0.
				if (CharacterPosts_[0].PostCharacterList.Count > 0)
				{
						lv		= ((CharacterStatus)CharacterPosts_[0].PostCharacterList[0].ParentBase.Status).Level;
						grade	= ((CharacterStatus)CharacterPosts_[0].PostCharacterList[0].ParentBase.Status).Grade;
				}
				costObj_.setUp(BattleCost.CostCategory.Siege, grade, lv);
		}
}
