/*
 * Sets up a defence deck panel. The last character post is the leader, the sound is se055 and
 * candidates sort by Def descending. The single tactics post switches tacticsMsg between the
 * "stand" and "none" messages as it fills or empties. That message is visible only while the
 * tactics tab is active. Errors separate an all-empty deck from an empty leader before falling
 * back to the base check.
 */
using UnityEngine;

public class DeckPostPanelDefence : DeckPostPanel
{

		// Inspector
		public	SpriteText	tacticsMsg;

		// ポストを作る関数
		public override void settingPostObject()
		{
				createPost();
				CharacterPosts_[CharacterPosts_.Count - 1].IsLeader = true;		// 一番後ろのポストを大将ポストとして扱う
	
				autoSetSeName_ = "se055";
	
				// Starts with the "none" message until the tactics post is filled.
				tacticsMsg.Text	= Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_DEFENCE_TACTICS_NONE");
	
				if (CharacterPosts_ != null)
				{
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
				}

				if (TacticsPosts_ != null)
				{
						// 防衛は戦術ポストが一つだけ
						if (TacticsPosts_.Count != 1)	return;

						CharacterConflatePost post	= TacticsPosts_[0];
						{
								post.setCallback(delegate(CharacterConflatePost changeingPost)
											{
													isFablicChange();
													
													// post is the captured tactics post itself, so its
													// contents decide the message after each change.
													if (post.PostCharacterList.Count > 0)
													{
															string msg = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_DEFENCE_TACTICS_STAND");
															this.tacticsMsg.Text = msg;
													}
													else
													{
															this.tacticsMsg.Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_DEFENCE_TACTICS_NONE");;
													}
											});
						}
				}
				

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
		}

		public override void changeCharacter()
		{
				base.changeCharacter();
				
				// The tactics message is hidden on the character and equipment tabs and shown only
				// on the tactics tab.
				tacticsMsg.gameObject.SetActiveRecursively(false);
		}

		public override void changeTactics()
		{
				base.changeTactics();
				
				tacticsMsg.gameObject.SetActiveRecursively(true);
		}

		public override void changeEquip()
		{
				base.changeEquip();
				Compatibility.setActive(tacticsMsg.gameObject, false);
		}

		protected override int getUpperDelegate(CardStatus base1, CardStatus base2)
		{
				// Descending by Def: 1 when base2 has the higher Def, -1 when lower, 0 when equal.
				long	comp	= ((CharacterStatus)base2).Def - ((CharacterStatus)base1).Def;
				int		ret		= 0;

				// 降順
				if (comp < 0)		ret = -1;
				else if (comp > 0)	ret = 1;

				return ret;
		}

		public override string getDeckCharacterError()
		{
				bool						isAllEmpty	= true;
				// Same rule as the attack panel: an empty leader yields allEmptyError_ when no
				// post before it is occupied, and nonGeneralError_ otherwise.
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
}
