/*
 * Sets up a quest deck panel. The last character post is the leader, the sound is se054 and
 * candidates sort by Atk descending. Character changes refresh the status and equipment state;
 * tactics changes only call isFablicChange. Each equipment post gets a callback and its own
 * selecting object. Error checking is left entirely to the base class.
 */
using UnityEngine;

public class DeckPostPanelQuest : DeckPostPanel
{
		// ポストを作る関数
		public override void settingPostObject()
		{
				createPost();
				CharacterPosts_[CharacterPosts_.Count - 1].IsLeader = true;		// 一番後ろのポストを大将ポストとして扱う
	
				autoSetSeName_ = "se054";
	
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

						post.settingObj_ = createPostSelectingObj(index++);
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
				// Descending by Atk: 1 when base2 is higher, -1 when lower, 0 when equal.
				long	comp	= ((CharacterStatus)base2).Atk - ((CharacterStatus)base1).Atk;
				int		ret		= 0;

				// 降順
				if (comp < 0)		ret = -1;
				else if (comp > 0)	ret = 1;

				return ret;
		}

		public override string getDeckCharacterError()
		{
				// No leader check here, unlike the attack and defence panels, even though the last
				// post is flagged as leader.
				return base.getDeckCharacterError();
		}
}
