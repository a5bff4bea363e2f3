/*
 * Sets up a deck panel whose sound and sort key depend on deckCount_. Deck 0 uses se054 and sorts
 * by Atk; every other deck uses se055 and sorts by Def. Character post changes refresh the status,
 * call isFablicChange and update equipment state. Equipment posts get their callbacks and a
 * selecting object each; no tactics callbacks are set here.
 */
using UnityEngine;

public class DeckPostPanelBigWar : DeckPostPanel
{
	// ポストを作る関数
	public override void settingPostObject()
	{
			createPost();

			// デッキ別のSE
			switch (deckCount_)
			{
			case 0:	autoSetSeName_ = "se054";	break;
			default:	autoSetSeName_ = "se055";	break;
			}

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
	}

	protected override int getUpperDelegate(CardStatus base1, CardStatus base2)
	{
			CharacterStatus c1 = (CharacterStatus)base1;
			CharacterStatus c2 = (CharacterStatus)base2;
									
			long	comp	= 0;
			
			// 攻撃デッキは"攻撃降順"、守備デッキは"守備降順"でソートする
			if (deckCount_ == 0)
			{
					comp	= c2.Atk - c1.Atk;
			}
			else
			{
					comp	= c2.Def - c1.Def;
			}
			int		ret		= 0;

			// 降順
			if (comp < 0)		ret = -1;
			else if (comp > 0)	ret = 1;

			return ret;
	}

	
	public override string getDeckCharacterError()
	{
			// Any leader post left empty gives nonGeneralError_; unlike the attack panel, this
			// check does not tell an all-empty deck apart.
			for (int i = 0; i < CharacterPosts_.Count; i++)
			{
					if (CharacterPosts_[i].IsLeader == true && CharacterPosts_[i].PostCharacterList.Count == 0)
					{
							return nonGeneralError_;
					}
			}

			// 基本的にはDeckPostのエラーを使う
			return base.getDeckCharacterError();
	}
}
