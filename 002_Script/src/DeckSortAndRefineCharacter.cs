/*
 * Builds the sort and filter rules for a character card list and applies them to it. Start maps
 * each SortRefine option to a setter method, stores that table in callList_ and then calls
 * startUp. Each setter writes one comparator or predicate into sortFunc_ or refineFunc_, at the
 * index of the given button in sortParentList_ or refineParentList_. sort() chains every
 * comparator slot into one comparison for character.Sort, and refine() ANDs every predicate slot
 * into one test for character.Refine. The delegates cast each CardStatus to CharacterStatus, so
 * the list must hold CharacterStatus cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckSortAndRefineCharacter : DeckSortAndRefine
{
	/// <summary>
	/// Troop class names compared with the string from getTroopClass. The == test is an exact,
	/// case-sensitive string match, so a class string that differs from all six of these names
	/// matches no troop filter.
	/// </summary>
	private const string troop_ = "troop";

	private const string gun_ = "gun";

	private const string spear_ = "spear";

	private const string blade_ = "blade";

	private const string bow_ = "bow";

	private const string navy_ = "navy";

	/// <summary>
	/// The card list that sort() and refine() hand their combined delegates to.
	/// </summary>
	public DeckConflateCards_Character character;

	/// <summary>
	/// Set in Start. The number comparators and the troop filters read it when they run, so they
	/// must not run before Start.
	/// </summary>
	private CharacterTableAccessor characterTable_;

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each SortRefine option can appear only once
	/// here. AllRefAttribute and AllRefOther both map to setRefineAll, which clears the slot of
	/// whichever button group calls it.
	/// </summary>
	private void Start()
	{
		this.characterTable_ = Singleton<CharacterTableAccessor>.Instance;
		DeckSortAndRefineCharacter deckSortAndRefineCharacter = this;
		Dictionary<SortRefine, DeckSortAndRefine.SortCall> callList = new Dictionary<SortRefine, DeckSortAndRefine.SortCall>();
		callList.Add(SortRefine.IdDec, new DeckSortAndRefine.SortCall(this.setSortIdDec));
		callList.Add(SortRefine.NameAcc, new DeckSortAndRefine.SortCall(this.setSortNameAcc));
		callList.Add(SortRefine.NameDec, new DeckSortAndRefine.SortCall(this.setSortNameDec));
		callList.Add(SortRefine.AtkDec, new DeckSortAndRefine.SortCall(this.setSortAtkDec));
		callList.Add(SortRefine.AtkAcc, new DeckSortAndRefine.SortCall(this.setSortAtkAcc));
		callList.Add(SortRefine.DefDec, new DeckSortAndRefine.SortCall(this.setSortDefDec));
		callList.Add(SortRefine.DefAcc, new DeckSortAndRefine.SortCall(this.setSortDefAcc));
		callList.Add(SortRefine.IntDec, new DeckSortAndRefine.SortCall(this.setSortIntDec));
		callList.Add(SortRefine.IntAcc, new DeckSortAndRefine.SortCall(this.setSortIntAcc));
		callList.Add(SortRefine.AroundDec, new DeckSortAndRefine.SortCall(this.setSortAroundDec));
		callList.Add(SortRefine.AroundAcc, new DeckSortAndRefine.SortCall(this.setSortAroundAcc));
		callList.Add(SortRefine.GradeDec, new DeckSortAndRefine.SortCall(this.setSortGradeDec));
		callList.Add(SortRefine.GradeAcc, new DeckSortAndRefine.SortCall(this.setSortGradeAcc));
		callList.Add(SortRefine.LevelDec, new DeckSortAndRefine.SortCall(this.setSortLevelDec));
		callList.Add(SortRefine.LevelAcc, new DeckSortAndRefine.SortCall(this.setSortLevelAcc));
		callList.Add(SortRefine.NumberAcc, new DeckSortAndRefine.SortCall(this.setSortNumberAcc));
        callList.Add(SortRefine.NumberDec, new DeckSortAndRefine.SortCall(this.setSortNumberDec));
        callList.Add(SortRefine.AllRefAttribute, new DeckSortAndRefine.SortCall(this.setRefineAll));
		callList.Add(SortRefine.HumRef, new DeckSortAndRefine.SortCall(this.setRefineHum));
		callList.Add(SortRefine.OniRef, new DeckSortAndRefine.SortCall(this.setRefineOni));
		callList.Add(SortRefine.EvilRef, new DeckSortAndRefine.SortCall(this.setRefineEvil));
        callList.Add(SortRefine.AllRefOther, new DeckSortAndRefine.SortCall(this.setRefineAll));
		callList.Add(SortRefine.MaleRef, new DeckSortAndRefine.SortCall(this.setRefineMale));
		callList.Add(SortRefine.FemaleRef, new DeckSortAndRefine.SortCall(this.setRefineFemale));
		callList.Add(SortRefine.UnknownRef, new DeckSortAndRefine.SortCall(this.setRefineUnknown));
		callList.Add(SortRefine.ProtectRef, new DeckSortAndRefine.SortCall(this.setRefineProtect));
		callList.Add(SortRefine.NonProtectRef, new DeckSortAndRefine.SortCall(this.setRefineNoProtect));
		callList.Add(SortRefine.BladeRef, new DeckSortAndRefine.SortCall(this.setRefineBlade));
		callList.Add(SortRefine.SpearRef, new DeckSortAndRefine.SortCall(this.setRefineSpear));
		callList.Add(SortRefine.BowRef, new DeckSortAndRefine.SortCall(this.setRefineBow));
		callList.Add(SortRefine.TroopRef, new DeckSortAndRefine.SortCall(this.setRefineTroop));
		callList.Add(SortRefine.GunRef, new DeckSortAndRefine.SortCall(this.setRefineGun));
		callList.Add(SortRefine.NavyRef, new DeckSortAndRefine.SortCall(this.setRefineNavy));
        callList.Add(SortRefine.PowerUpCardRef, new DeckSortAndRefine.SortCall(this.setRefinePowerUpCard));
		callList.Add(SortRefine.WildCardRef, new DeckSortAndRefine.SortCall(this.setRefineWildCard));
		callList.Add(SortRefine.SkillCardRef, new DeckSortAndRefine.SortCall(this.setRefineSkillCard));
		// The table is assigned before startUp is called, so startUp can see every entry.
		deckSortAndRefineCharacter.callList_ = callList;
		this.startUp();
    }
	protected override void sort()
	{
		// Comparators are chained in slot order: the first non-null slot that returns nonzero
		// decides, so later slots only break ties. A null slot leaves order at its last value (0
		// here, since a nonzero value already broke out). All slots null or equal gives 0 for the
		// pair.
		this.character.Sort(delegate(CardStatus x, CardStatus y)
		{
			int order = 0;
			int i = 0;
			while (i < this.sortFunc_.Length)
			{
				if (this.sortFunc_[i] != null)
				{
					order = this.sortFunc_[i](x, y);
				}
				if (order != 0)
				{
					break;
				}
				i++;
			}
			return order;
		});
	}
	/// <summary>
	/// Combines all filter slots with AND: a card is kept only if every non-null predicate accepts
	/// it. Null slots are skipped, so when every slot is null every card passes. For example, a Hum
	/// slot together with a Blade slot keeps only cards that match both.
	/// </summary>
	protected override void refine()
	{
		this.character.Refine(delegate(CardStatus x)
		{
			bool passes = true;
			int i = 0;
			while (i < this.refineFunc_.Length)
			{
				if (this.refineFunc_[i] != null)
				{
					// The &= operator on bool does not short-circuit, so later predicates still
					// run after an earlier one has failed. The result stays false.
					passes &= this.refineFunc_[i](x);
				}
				i++;
			}
			return passes;
		});
	}
	/// <summary>
	/// The slot is the index of parentButton in sortParentList_. A button missing from that list
	/// gives IndexOf a result of -1, and the array store then throws. Calling a setter again for
	/// the same button replaces that slot's comparator.
	/// </summary>
	public void setSortAtkDec(DeckSortAndRefineParentButton parentButton)
	{
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			// Stats are long, so subtracting cannot overflow int, and the difference is
			// then folded to -1/0/1. Base2 minus base1 puts the larger value first.
			long diff = ((CharacterStatus)((object)base2)).Atk - ((CharacterStatus)((object)base1)).Atk;
			int result = 0;
			if (diff < 0L)
			{
				result = -1;
			}
			else if (diff > 0L)
			{
				result = 1;
			}
			return result;
		};
	}
	public void setSortAtkAcc(DeckSortAndRefineParentButton parentButton)
	{
		// The ascending form subtracts base2 from base1. For Atk values 30 and 50 the difference
		// is -20, which folds to -1, so the card with 30 sorts first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			long diff = ((CharacterStatus)((object)base1)).Atk - ((CharacterStatus)((object)base2)).Atk;
			int result = 0;
			if (diff < 0L)
			{
				result = -1;
			}
			else if (diff > 0L)
			{
				result = 1;
			}
			return result;
		};
	}
	public void setSortDefDec(DeckSortAndRefineParentButton parentButton)
	{
		// Same descending pattern as Atk, applied to Def.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			long diff = ((CharacterStatus)((object)base2)).Def - ((CharacterStatus)((object)base1)).Def;
			int result = 0;
			if (diff < 0L)
			{
				result = -1;
			}
			else if (diff > 0L)
			{
				result = 1;
			}
			return result;
		};
	}
	public void setSortDefAcc(DeckSortAndRefineParentButton parentButton)
	{
		// Ascending Def: the smaller Def sorts first, and equal values give 0, which passes the
		// decision to the next slot.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			long diff = ((CharacterStatus)((object)base1)).Def - ((CharacterStatus)((object)base2)).Def;
			int result = 0;
			if (diff < 0L)
			{
				result = -1;
			}
			else if (diff > 0L)
			{
				result = 1;
			}
			return result;
		};
	}
	public void setSortIntDec(DeckSortAndRefineParentButton parentButton)
	{
		// Descending Int, with the difference folded to -1, 0 or 1 like the other stat
		// comparators.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			long diff = ((CharacterStatus)((object)base2)).Int - ((CharacterStatus)((object)base1)).Int;
			int result = 0;
			if (diff < 0L)
			{
				result = -1;
			}
			else if (diff > 0L)
			{
				result = 1;
			}
			return result;
		};
	}
	public void setSortIntAcc(DeckSortAndRefineParentButton parentButton)
	{
		// Ascending Int: base1 minus base2, so the smaller Int sorts first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			long diff = ((CharacterStatus)((object)base1)).Int - ((CharacterStatus)((object)base2)).Int;
			int result = 0;
			if (diff < 0L)
			{
				result = -1;
			}
			else if (diff > 0L)
			{
				result = 1;
			}
			return result;
		};
	}
    public void setSortAroundDec(DeckSortAndRefineParentButton parentButton)
	{
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			CharacterStatus status1 = (CharacterStatus)((object)base1);
			CharacterStatus status2 = (CharacterStatus)((object)base2);
			// Sum of Atk, Def and Int, all long, so three large values cannot overflow int. E.g.
			// 100+50+30=180 vs 90+90+10=190 gives 10, so the 190 card sorts first.
			long diff = status2.Atk + status2.Def + status2.Int - (status1.Atk + status1.Def + status1.Int);
			int result = 0;
			if (diff < 0L)
			{
				result = -1;
			}
			else if (diff > 0L)
			{
				result = 1;
			}
			return result;
		};
	}
	public void setSortAroundAcc(DeckSortAndRefineParentButton parentButton)
	{
		// Ascending form of the stat total. Totals of 180 and 190 give -10, so the 180 card sorts
		// first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			CharacterStatus status1 = (CharacterStatus)((object)base1);
			CharacterStatus status2 = (CharacterStatus)((object)base2);
			long diff = status1.Atk + status1.Def + status1.Int - (status2.Atk + status2.Def + status2.Int);
			int result = 0;
			if (diff < 0L)
			{
				result = -1;
			}
			else if (diff > 0L)
			{
				result = 1;
			}
			return result;
		};
	}
	public void setSortGradeDec(DeckSortAndRefineParentButton parentButton)
	{
		// Returns the raw Grade difference rather than folding it, and only its sign decides the
		// order. For grades 5 and 3, base2 minus base1 is -2, so the grade 5 card sorts first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			return ((CharacterStatus)((object)base2)).Grade - ((CharacterStatus)((object)base1)).Grade;
		};
	}
	public void setSortGradeAcc(DeckSortAndRefineParentButton parentButton)
	{
		// Ascending Grade: the lower grade sorts first, and equal grades fall through to the next
		// slot.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			return ((CharacterStatus)((object)base1)).Grade - ((CharacterStatus)((object)base2)).Grade;
		};
	}
	public void setSortLevelDec(DeckSortAndRefineParentButton parentButton)
	{
		// Descending Level by raw difference, so the higher level sorts first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			return ((CharacterStatus)((object)base2)).Level - ((CharacterStatus)((object)base1)).Level;
		};
	}
	public void setSortLevelAcc(DeckSortAndRefineParentButton parentButton)
	{
		// Ascending Level by raw difference, so the lower level sorts first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			return ((CharacterStatus)((object)base1)).Level - ((CharacterStatus)((object)base2)).Level;
		};
	}
	public void setSortNameDec(DeckSortAndRefineParentButton parentButton)
	{
		// Name order is the YomiSortId value, not the name string. In this descending form the
		// larger YomiSortId sorts first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			return ((CharacterStatus)((object)base2)).YomiSortId - ((CharacterStatus)((object)base1)).YomiSortId;
		};
	}
	public void setSortNameAcc(DeckSortAndRefineParentButton parentButton)
	{
		// Ascending YomiSortId: the smaller value sorts first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			return ((CharacterStatus)((object)base1)).YomiSortId - ((CharacterStatus)((object)base2)).YomiSortId;
		};
	}
	public void setSortNumberAcc(DeckSortAndRefineParentButton parentButton)
	{
		// Each card's BaseCardId is looked up in the character table to get a number, and the
		// difference of the two numbers is returned. Cards that share a base card compare equal,
		// which leaves their order to the next slot.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
            return this.characterTable_.getCharacterNum(((CharacterStatus)((object)base1)).BaseCardId) - this.characterTable_.getCharacterNum(((CharacterStatus)((object)base2)).BaseCardId);
        };
	}
	public void setSortNumberDec(DeckSortAndRefineParentButton parentButton)
	{
		// Descending form of the table-number comparison: the larger number sorts first.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
            return this.characterTable_.getCharacterNum(((CharacterStatus)((object)base2)).BaseCardId) - this.characterTable_.getCharacterNum(((CharacterStatus)((object)base1)).BaseCardId);
        };
	}
	public void setSortIdDec(DeckSortAndRefineParentButton parentButton)
	{
		// Pads the shorter Id with leading zeros to the longer Id's length so that string
		// comparison follows numeric size for Ids made of digits. "9" against "12" becomes "09"
		// against "12". rhs.CompareTo(lhs) then puts "12" first, giving descending order.
		this.sortFunc_[this.sortParentList_.IndexOf(parentButton)] = delegate(CardStatus base1, CardStatus base2)
		{
			int totalWidth = Mathf.Max(base1.Id.Length, base2.Id.Length);
			string lhs = base1.Id.PadLeft(totalWidth, '0');
			string rhs = base2.Id.PadLeft(totalWidth, '0');
			return rhs.CompareTo(lhs);
		};
	}
	public void setRefineAll(DeckSortAndRefineParentButton parentButton)
	{
		// A null slot is skipped by refine(), so this button group stops filtering and lets every
		// card through.
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = null;
	}
	public void setRefineHum(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Keeps only cards whose AttributeType is HUM. Only one attribute predicate fits in a
			// group's slot, so choosing another attribute replaces this one.
			return ((CharacterStatus)((object)x)).AttributeType == CharacterTableAccessor.AttributeType.HUM;
		};
    }
    public void setRefineEvil(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// This filter matches AttributeType.GENMA.
			return ((CharacterStatus)((object)x)).AttributeType == CharacterTableAccessor.AttributeType.GENMA;
		};
    }
    public void setRefineOni(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Keeps only cards whose AttributeType is ONI.
			return ((CharacterStatus)((object)x)).AttributeType == CharacterTableAccessor.AttributeType.ONI;
		};
    }
    public void setRefineMale(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Gender filters compare against CharacterTableAccessor.SexType. Male, female and
			// unknown each keep only their exact value.
			return ((CharacterStatus)((object)x)).Gender == CharacterTableAccessor.SexType.MALE;
		};
    }
    public void setRefineFemale(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			return ((CharacterStatus)((object)x)).Gender == CharacterTableAccessor.SexType.FEMALE;
		};
    }
    public void setRefineUnknown(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			return ((CharacterStatus)((object)x)).Gender == CharacterTableAccessor.SexType.UNKNOWN;
		};
    }
    public void setRefineTroop(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// The troop class is looked up from the table by BaseCardId on every call. It is not
			// taken from the card itself.
			return this.characterTable_.getTroopClass(((CharacterStatus)((object)x)).BaseCardId) == troop_;
		};
    }
    public void setRefineBow(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Same table lookup as the troop filter, matched against the bow name.
			return this.characterTable_.getTroopClass(((CharacterStatus)((object)x)).BaseCardId) == bow_;
		};
    }
    public void setRefineGun(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Same table lookup, matched against the gun name.
			return this.characterTable_.getTroopClass(((CharacterStatus)((object)x)).BaseCardId) == gun_;
		};
    }
    public void setRefineBlade(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Same table lookup, matched against the blade name.
			return this.characterTable_.getTroopClass(((CharacterStatus)((object)x)).BaseCardId) == blade_;
		};
    }
    public void setRefineSpear(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Same table lookup, matched against the spear name.
			return this.characterTable_.getTroopClass(((CharacterStatus)((object)x)).BaseCardId) == spear_;
		};
    }
    public void setRefineNavy(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Same table lookup, matched against the navy name.
			return this.characterTable_.getTroopClass(((CharacterStatus)((object)x)).BaseCardId) == navy_;
		};
    }
    public void setRefineNoProtect(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// This is the complement of setRefineProtect: together the two filters split the cards
			// by the Protect flag.
			return !((CharacterStatus)((object)x)).Protect;
		};
    }
    public void setRefineProtect(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Keeps only cards whose Protect flag is set.
			return ((CharacterStatus)((object)x)).Protect;
		};
    }
    public void setRefinePowerUpCard(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Card-type filters defer to static checks on DeckScene, and each one passes the card
			// cast to CharacterStatus.
			return DeckScene.checkPowerUpCard((CharacterStatus)((object)x));
		};
    }
    public void setRefineWildCard(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Keeps cards for which DeckScene.checkWildCard returns true.
			return DeckScene.checkWildCard((CharacterStatus)((object)x));
		};
    }
    public void setRefineSkillCard(DeckSortAndRefineParentButton parentButton)
	{
		this.refineFunc_[this.refineParentList_.IndexOf(parentButton)] = delegate(CardStatus x)
		{
			// Keeps cards for which DeckScene.checkSkilInheritancelCard returns true.
			return DeckScene.checkSkilInheritancelCard((CharacterStatus)((object)x));
		};
    }
}
