/*
 * Pages through up to four card collections on the deck screen: characters, tactics, storage and
 * an optional equips set. One collection is active in nowCards_, and the cards of its current page
 * are held in pageObjs_. Each page change goes through creanCardList, which releases the old
 * page's cards and fetches the new ones, and then viewCard, which lays them out, refreshes the
 * pager and selects the first card. setUp must finish before any change method runs, because it
 * assigns deck_ and leaves nowCards_ null so the first switch has nothing to release. The storage
 * list is built separately by storageListCreate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckCards : MonoBehaviour
{
	public GameObject bgBase_;
	public DeckConflateCards characters_;
	public DeckConflateCards tacticses_;
	public DeckConflateCards storage_;
	public DeckConflateCards equips_;
	public DeckSortAndRefine characterSortRefine_;
	public DeckSortAndRefine tacticsSortRefine_;
	public DeckSortAndRefine storageSortRefine_;
	public DeckSortAndRefine equipSortRefine_;
	public UIButton toHead_;
	public UIButton toNext_;
	public UIButton toPrev_;
	public UIButton toTail_;
	public SpriteText pageSprite_;
	public SpriteText sumSprite_;
	public SpriteText nowPreviewSprite_;
	/// <summary>
	/// Highlight frame that is parented to the clicked card; most paging paths move it back under
	/// this object before the cards change, so it stops following a card that is about to be
	/// released.
	/// </summary>
	public PackedSprite selectingFrame_;
	private int characterPage_;
	private int tacticsPage_;
	private int stragePage_;
	private int equipPage_;
	private List<CharacterConflateBase> pageObjs_;
	private DeckConflateCards nowCards_;
	private int nowPage_;
	private DeckScene deck_;
	/// <summary>
	/// Last page viewed in each collection, restored when switching back to it; equips_ is only
	/// added when assigned.
	/// </summary>
	private Dictionary<DeckConflateCards, int> pageDic_;
	public GameObject pageButtons_;
	private bool storageListCreated;
	/// <summary>
	/// Toggled by fablicReverse; true means cards are turned 180 degrees.
	/// </summary>
	private bool reverse;
	/// <summary>
	/// Counts setPageButton calls so that the asset cache is flushed on every fifth one.
	/// </summary>
	private int changeCount_;
	/// <summary>
	/// Null when the current page holds no cards.
	/// </summary>
	public CharacterConflateBase firstBase
	{
		get
		{
			if (pageObjs_.Count == 0)
			{
				return null;
			}
			return pageObjs_[0];
		}
	}
	public List<CharacterConflateBase> PageBases
	{
		get
		{
			return pageObjs_;
		}
	}
	private void Awake()
	{
		pageObjs_ = new List<CharacterConflateBase>();
		pageDic_ = new Dictionary<DeckConflateCards, int>
		{
			{
				characters_,
				0
			},
			{
				tacticses_,
				0
			},
			{
				storage_,
				0
			}
		};
		if (null != equips_)
		{
			pageDic_.Add(equips_, 0);
		}
		selectingFrame_.gameObject.active = false;
	}
	public void setSortEndCall()
	{
		characterSortRefine_.setSortEndCall(delegate
		{
			sortEndCallback();
		});
		tacticsSortRefine_.setSortEndCall(delegate
		{
			sortEndCallback();
		});
		storageSortRefine_.setSortEndCall(delegate
		{
			sortEndCallback();
		});
		if (null != equipSortRefine_)
		{
			equipSortRefine_.setSortEndCall(delegate
			{
				sortEndCallback();
			});
		}
	}
	/// <summary>
	/// Builds a 4x3 grid of background slots: x = 130*i - 195 gives -195, -65, 65 and 195; y =
	/// 170*(j-1) gives -170, 0 and 170.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				GameObject baseBg = (GameObject)UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("base"));
				baseBg.transform.parent = bgBase_.transform;
				baseBg.transform.localPosition = new Vector3(130 * i + -195, 170 * (j - 1), -1f);
			}
		}
	}
	/// <summary>
	/// Runs after any sort finishes and returns to page 0. If leavePreviewCard returns true, the
	/// previewed card's base is removed from pageObjs_ first, so it is not passed to deleteCards
	/// with the rest of the page.
	/// </summary>
	private void sortEndCallback()
	{
		nowPage_ = 0;
		selectingFrame_.transform.parent = base.transform;
		if (nowCards_.leavePreviewCard(pageObjs_))
		{
			pageObjs_.Remove(deck_.nowPreviewFablic.ParentBase);
		}
		creanCardList(nowCards_, nowPage_);
		viewCard(nowCards_, nowPage_);
	}
	/// <summary>
	/// Waits a frame at a time until every list reports it is built; a missing equips_ counts as
	/// already built.
	/// </summary>
	public IEnumerator setUp(setUpEnd endcall)
	{
		deck_ = base.transform.parent.GetComponent<DeckScene>();
		bool characterListCreated = false;
		bool tacticsListCreated = false;
		bool equipListCreated = null == equips_;
		characters_.setUp(delegate
		{
			characterListCreated = true;
		});
		tacticses_.setUp(delegate
		{
			tacticsListCreated = true;
		});
		if (null != equips_)
		{
			equips_.setUp(delegate
			{
				equipListCreated = true;
			});
		}
		while (!characterListCreated || !tacticsListCreated || !equipListCreated)
		{
			yield return null;
		}
		nowCards_ = null;
		if (endcall != null)
		{
			endcall();
		}
	}
	/// <summary>
	/// Ensures at least two seconds pass before endCallback fires. For example, a build taking 0.5
	/// s is followed by a 1.5 s wait, and an already built list waits the full 2 s.
	/// </summary>
	public IEnumerator storageListCreate(setUpEnd endCallback)
	{
		if (storageListCreated)
		{
			yield return new WaitForSeconds(2f);
			if (endCallback != null)
			{
				endCallback();
			}
			yield break;
		}
		float time = 0f;
		storage_.setUp(delegate
		{
			storageListCreated = true;
		});
		while (!storageListCreated)
		{
			time += Time.deltaTime;
			yield return null;
		}
		if (time < 2f)
		{
			yield return new WaitForSeconds(2f - time);
		}
		if (endCallback != null)
		{
			endCallback();
		}
	}
	/// <summary>
	/// No-op when characters are already shown. Otherwise it saves the old collection's page,
	/// restores this one's page, and shows only the matching sort panel. The other change methods
	/// follow the same steps.
	/// </summary>
	public void changeCharacter()
	{
		if (!(nowCards_ == characters_))
		{
			selectingFrame_.transform.parent = base.transform;
			if (null != nowCards_)
			{
				nowCards_.deleteCards(pageObjs_, false);
				pageDic_[nowCards_] = nowPage_;
			}
			nowCards_ = characters_;
			nowPage_ = pageDic_[characters_];
			pageObjs_ = nowCards_.getCardList(nowPage_);
			viewCard(nowCards_, nowPage_);
			characterSortRefine_.gameObject.SetActiveRecursively(true);
			tacticsSortRefine_.gameObject.SetActiveRecursively(false);
			storageSortRefine_.gameObject.SetActiveRecursively(false);
			if (null != equipSortRefine_)
			{
				equipSortRefine_.gameObject.SetActiveRecursively(false);
			}
			characterSortRefine_.closeAllButton();
		}
	}
	public void changeTactics()
	{
		if (!(nowCards_ == tacticses_))
		{
			selectingFrame_.transform.parent = base.transform;
			if (null != nowCards_)
			{
				nowCards_.deleteCards(pageObjs_, false);
				pageDic_[nowCards_] = nowPage_;
			}
			nowCards_ = tacticses_;
			nowPage_ = pageDic_[tacticses_];
			pageObjs_ = nowCards_.getCardList(nowPage_);
			viewCard(nowCards_, nowPage_);
			characterSortRefine_.gameObject.SetActiveRecursively(false);
			tacticsSortRefine_.gameObject.SetActiveRecursively(true);
			storageSortRefine_.gameObject.SetActiveRecursively(false);
			if (null != equipSortRefine_)
			{
				equipSortRefine_.gameObject.SetActiveRecursively(false);
			}
			tacticsSortRefine_.closeAllButton();
		}
	}
	public void changeStorage()
	{
		if (!(nowCards_ == storage_))
		{
			selectingFrame_.transform.parent = base.transform;
			if (null != nowCards_)
			{
				nowCards_.deleteCards(pageObjs_, false);
				pageDic_[nowCards_] = nowPage_;
			}
			nowCards_ = storage_;
			nowPage_ = pageDic_[storage_];
			pageObjs_ = nowCards_.getCardList(nowPage_);
			viewCard(nowCards_, nowPage_);
			nowCards_.setTropView(true);
			characterSortRefine_.gameObject.SetActiveRecursively(false);
			tacticsSortRefine_.gameObject.SetActiveRecursively(false);
			storageSortRefine_.gameObject.SetActiveRecursively(true);
			if (null != equipSortRefine_)
			{
				equipSortRefine_.gameObject.SetActiveRecursively(false);
			}
			storageSortRefine_.closeAllButton();
		}
	}
	public void changeEquip()
	{
		// Skipped entirely when no equips collection is assigned.
		if (!(nowCards_ == equips_) && null != equips_)
		{
			selectingFrame_.transform.parent = base.transform;
			if (null != nowCards_)
			{
				nowCards_.deleteCards(pageObjs_, false);
				pageDic_[nowCards_] = nowPage_;
			}
			nowCards_ = equips_;
			nowPage_ = pageDic_[equips_];
			pageObjs_ = nowCards_.getCardList(nowPage_);
			viewCard(nowCards_, nowPage_);
			characterSortRefine_.gameObject.SetActiveRecursively(false);
			tacticsSortRefine_.gameObject.SetActiveRecursively(false);
			storageSortRefine_.gameObject.SetActiveRecursively(false);
			if (null != equipSortRefine_)
			{
				equipSortRefine_.gameObject.SetActiveRecursively(true);
			}
			equipSortRefine_.closeAllButton();
		}
	}
	/// <summary>
	/// PageNum is the index of the last page, so this only advances while nowPage_ &lt; PageNum.
	/// </summary>
	public void nextPage()
	{
		if (nowPage_ <= nowCards_.PageNum - 1)
		{
			selectingFrame_.transform.parent = base.transform;
			nowPage_++;
			creanCardList(nowCards_, nowPage_);
			viewCard(nowCards_, nowPage_);
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		}
	}
	public void prevPage()
	{
		if (nowPage_ != 0)
		{
			selectingFrame_.transform.parent = base.transform;
			nowPage_--;
			creanCardList(nowCards_, nowPage_);
			viewCard(nowCards_, nowPage_);
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		}
	}
	public void headPage()
	{
		if (nowPage_ != 0)
		{
			selectingFrame_.transform.parent = base.transform;
			nowPage_ = 0;
			creanCardList(nowCards_, nowPage_);
			viewCard(nowCards_, nowPage_);
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		}
	}
	/// <summary>
	/// Jumps to page index PageNum, the last page.
	/// </summary>
	public void tailPage()
	{
		if (nowPage_ != nowCards_.PageNum)
		{
			selectingFrame_.transform.parent = base.transform;
			nowPage_ = nowCards_.PageNum;
			creanCardList(nowCards_, nowPage_);
			viewCard(nowCards_, nowPage_);
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		}
	}
	/// <summary>
	/// Shows "count/max" when ListMaxNum is positive (e.g. "37/100"), otherwise just the count.
	/// </summary>
	public void setSumText()
	{
		if (!(null == nowCards_))
		{
			sumSprite_.Text = nowCards_.StatusList.Count.ToString();
			if (nowCards_.ListMaxNum > 0)
			{
				sumSprite_.Text = sumSprite_.Text + "/" + nowCards_.ListMaxNum;
			}
		}
	}
	/// <summary>
	/// Page text is one-based: with PageNum 2 the pages read 1/3 to 3/3. Head and previous are
	/// disabled on page 0, and next and tail are disabled on page PageNum.
	/// </summary>
	public void setPageButton()
	{
		unloadFlush();
		pageSprite_.Text = (nowPage_ + 1) + "/" + (nowCards_.PageNum + 1);
		nowPreviewSprite_.Text = nowCards_.ListNum.ToString();
		setSumText();
		if (nowPage_ == 0)
		{
			toPrev_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			toHead_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			toPrev_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			toHead_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		if (nowPage_ == nowCards_.PageNum)
		{
			toNext_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			toTail_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			toNext_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			toTail_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}
	/// <summary>
	/// Clamps only the upper end, so a page past the last becomes PageNum; the clamped value is
	/// returned, and only renewView uses it.
	/// </summary>
	private int creanCardList(DeckConflateCards cards, int page)
	{
		if (page > cards.PageNum)
		{
			page = cards.PageNum;
		}
		cards.deleteCards(pageObjs_, false);
		pageObjs_ = cards.getCardList(page);
		return page;
	}
	/// <summary>
	/// Card i takes slot i of getCardPosition, so that list must have at least as many entries as
	/// the page has cards. An empty page hides the frame; otherwise the first card is selected
	/// through deck_.
	/// </summary>
	private void viewCard(DeckConflateCards cards, int page)
	{
		for (int i = 0; i < pageObjs_.Count; i++)
		{
			pageObjs_[i].Deck = deck_;
			pageObjs_[i].movePosition(cards.getCardPosition()[i]);
		}
		setPageButton();
		if (pageObjs_.Count == 0)
		{
			selectingFrame_.transform.parent = base.transform;
			selectingFrame_.gameObject.active = false;
		}
		else
		{
			deck_.ClickCardFablic(pageObjs_[0].LastFablic);
		}
		cards.updateSkillRarityView(page);
		cards.disableEquipDisabledView(page);
		cards.setTropView(true);
	}
	/// <summary>
	/// Moves the frame onto the card, 0.3 units toward negative z, and resets local scale after
	/// reparenting so it matches the card.
	/// </summary>
	public void ClickedCard(GameObject cardObject)
	{
		selectingFrame_.gameObject.active = false;
		selectingFrame_.transform.parent = cardObject.transform;
		selectingFrame_.transform.position = cardObject.transform.position + Vector3.back * 0.3f;
		selectingFrame_.transform.localScale = Vector3.one;
	}
	public void PostCard(CharacterConflateBase baseObj)
	{
	}
	/// <summary>
	/// The frame is held under this object while the character and storage angles change, then
	/// returned to its previous parent. The new state is also passed to the deck-making mode.
	/// </summary>
	public void fablicReverse()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		Transform parent = selectingFrame_.transform.parent;
		selectingFrame_.transform.parent = base.transform;
		reverse = !reverse;
		float angle = 0f;
		if (reverse)
		{
			angle = 180f;
		}
		characters_.Angle = angle;
		storage_.Angle = angle;
		selectingFrame_.transform.parent = parent;
		((DeckMake)deck_.mode_.deckMake_).CardReverse = reverse;
	}
	/// <summary>
	/// Reloads the current page, stepping back to the last page if the list has shrunk below it.
	/// </summary>
	public void renewView()
	{
		nowPage_ = creanCardList(nowCards_, nowPage_);
		viewCard(nowCards_, nowPage_);
	}
	public void setEvoView()
	{
		nowPage_ = 0;
		creanCardList(nowCards_, nowPage_);
		viewCard(nowCards_, nowPage_);
	}
	public void setTropView(bool enable)
	{
		characters_.setTropView(enable);
	}
	public void setAfterBonusView(bool enable)
	{
		characters_.setAfterBonusView(enable);
	}
	public void setSkillRarityView(bool enable)
	{
		characters_.setSkillRarityView(enable);
	}
	/// <summary>
	/// The counter reaches 5 on every fifth call, flushes the asset cache, and starts again from
	/// zero.
	/// </summary>
	private void unloadFlush()
	{
		changeCount_++;
		if (changeCount_ > 4)
		{
			ServiceLocator<AssetCache>.Instance.unloadFlush();
			Debug.Log("unloadFlush.");
			changeCount_ = 0;
		}
	}
	/// <summary>
	/// Only the character and tactics collections receive endScene here.
	/// </summary>
	public void endScene()
	{
		characters_.endScene();
		tacticses_.endScene();
	}
	public delegate void setUpEnd();
}
