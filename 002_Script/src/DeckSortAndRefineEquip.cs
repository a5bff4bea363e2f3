/// <summary>
/// Sorts and filters the equipment card list held in equips, as the equipment variant of
/// DeckSortAndRefine. Start fills callList_ so that each SortRefine value maps to a setter method,
/// then calls startUp. Each setter stores one comparator or predicate in the sortFunc_ or
/// refineFunc_ slot at the calling parent button's position in sortParentList_ or
/// refineParentList_, so each parent button owns one slot. sort() chains the comparators in slot
/// order, and refine() keeps a card only if every stored predicate accepts it.
/// </summary>
public class DeckSortAndRefineEquip : DeckSortAndRefine {
	public DeckConflateCards_Equip equips;

	private EquipTableAccessor equipTable_;

	void Start()
	{
		equipTable_ = Singleton<EquipTableAccessor>.Instance;
		
		// Keys are the SortRefine values this screen offers, and the map is complete before
		// startUp() runs.
		callList_ = new System.Collections.Generic.Dictionary<SortRefine, SortCall>{
			{SortRefine.AllRefOther, 	new SortCall(setRefineAll) },
			{SortRefine.ProtectRef, 	new SortCall(setRefineProtect) },
			{SortRefine.NonProtectRef, 	new SortCall(setRefineNoProtect) },
			{SortRefine.PowerUpCardRef, new SortCall(setRefinePowerUpCard) },
			{SortRefine.WildCardRef, 	new SortCall(setRefineWildCard) },
			{SortRefine.IdDec, 			new SortCall(setSortIdDec) },
			{SortRefine.NameDec, 		new SortCall(setSortNameDec) },
			{SortRefine.NameAcc, 		new SortCall(setSortNameAcc) },
			{SortRefine.AtkDec, 		new SortCall(setSortAtkDec) },
			{SortRefine.AtkAcc, 		new SortCall(setSortAtkAcc) },
			{SortRefine.DefDec, 		new SortCall(setSortDefDec) },
			{SortRefine.DefAcc, 		new SortCall(setSortDefAcc) },
			{SortRefine.IntDec, 		new SortCall(setSortIntDec) },
			{SortRefine.IntAcc, 		new SortCall(setSortIntAcc) },
			{SortRefine.AroundDec, 		new SortCall(setSortAroundDec) },
			{SortRefine.AroundAcc, 		new SortCall(setSortAroundAcc) },
			{SortRefine.LevelDec, 		new SortCall(setSortLevelDec) },
			{SortRefine.LevelAcc, 		new SortCall(setSortLevelAcc) },
			{SortRefine.GradeDec, 		new SortCall(setSortGradeDec) },
			{SortRefine.GradeAcc, 		new SortCall(setSortGradeAcc) },
			{SortRefine.EquipGradeDec, 	new SortCall(setSortEquipGradeDec) },
			{SortRefine.EquipGradeAcc, 	new SortCall(setSortEquipGradeAcc) },
		};
	
		startUp();
	}

	protected override void sort()
	{
		// With no equips assigned, sorting does nothing.
		if (null != equips) {
			
			equips.Sort((x, y) => {
				int order = 0;
				// Slots are tried in list order, null slots are skipped, and the first non-zero
				// result decides. Example: with AtkDec in slot 0 and NameAcc in slot 1, two cards
				// with equal Atk get 0 from slot 0, so their YomiSortId order from slot 1 decides.
				// If every slot ties, 0 is returned.
				foreach (SortFunc func in sortFunc_) {
					if(func != null){
						order = func(x, y);
					}
					if(order != 0){
						break;
					}
				}
				return order;
			});
		}
	}
	
	protected override void refine()
	{
		if (null != equips) {
			equips.Refine((x) => {
				bool refine = true;
				// Every non-null predicate must pass. If all slots are null, refine stays true and
				// every card is kept.
				foreach (RefineFunc func in refineFunc_) {
					if(func != null){
						refine &= func(x);
					}
				}
				return refine;
			});
		}
	}

	public void setRefineAll(DeckSortAndRefineParentButton parentButton)
	{
		// refine() skips a null slot, so this parent button stops filtering anything.
		refineFunc_[refineParentList_.IndexOf(parentButton)] = null;
	}

	public void setRefineProtect(DeckSortAndRefineParentButton parentButton)
	{
		refineFunc_[refineParentList_.IndexOf(parentButton)] = (x) => {
			// Keeps only protected cards; setRefineNoProtect below keeps the rest.
			return (x as EquipStatus).Protect;
		};
	}
	
	public void setRefineNoProtect(DeckSortAndRefineParentButton parentButton)
	{
		refineFunc_[refineParentList_.IndexOf(parentButton)] = (x) => {
			return !(x as EquipStatus).Protect;
		};
	}

	public void setRefinePowerUpCard(DeckSortAndRefineParentButton parentButton)
	{
		refineFunc_[refineParentList_.IndexOf(parentButton)] = (x) => {
			return DeckScene.checkPowerUpCard(x as EquipStatus);
		};
	}
	
	public void setRefineWildCard(DeckSortAndRefineParentButton parentButton)
	{
		refineFunc_[refineParentList_.IndexOf(parentButton)] = (x) => {
			return DeckScene.checkWildCard(x as EquipStatus);
		};
	}

	public void setSortIdDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			// Ids are left-padded with '0' to the same length, so for digit-only Ids the string
			// comparison follows numeric order: "9" and "10" become "09" and "10". Comparing rhs
			// to lhs reverses the order, so "10" sorts before "9".
			int maxLength = UnityEngine.Mathf.Max(base1.Id.Length, base2.Id.Length);
			string lhs = base1.Id.PadLeft(maxLength, '0');
			string rhs = base2.Id.PadLeft(maxLength, '0');
			return rhs.CompareTo(lhs);
		};
	}

	public void setSortNameDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			// Returns the difference of YomiSortId as base2 minus base1, so larger ids come first;
			// the Acc version swaps the operands.
			return (base2 as EquipStatus).YomiSortId - (base1 as EquipStatus).YomiSortId;
		};
	}
	
	public void setSortNameAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return (base1 as EquipStatus).YomiSortId - (base2 as EquipStatus).YomiSortId;
		};
	}

	public void setSortAtkDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			// The difference is reduced to its sign: -1, 0 or 1. Example: base1 Atk 120 against
			// base2 Atk 80 gives sub = 80 - 120 = -40, so -1, and the 120 card sorts first.
			long sub = (base2 as EquipStatus).Atk - (base1 as EquipStatus).Atk;
			int ret = 0;
			if (sub < 0) {
				ret = -1;
			}else if (sub > 0) {
				ret = 1;
			}
			return ret;
		};
	}
	
	public void setSortAtkAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			long sub = (base1 as EquipStatus).Atk - (base2 as EquipStatus).Atk;
			int ret = 0;
			if (sub < 0) {
				ret = -1;
			}else if (sub > 0) {
				ret = 1;
			}
			return ret;
		};
	}
	
	public void setSortDefDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			// The Def and Int comparators follow the same sign pattern as Atk.
			long sub = (base2 as EquipStatus).Def - (base1 as EquipStatus).Def;
			int ret = 0;
			if (sub < 0) {
				ret = -1;
			}else if (sub > 0) {
				ret = 1;
			}
			return ret;
		};
	}
	
	public void setSortDefAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			long sub = (base1 as EquipStatus).Def - (base2 as EquipStatus).Def;
			int ret = 0;
			if (sub < 0) {
				ret = -1;
			}else if (sub > 0) {
				ret = 1;
			}
			return ret;
		};
	}
	
	public void setSortIntDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			long sub = (base2 as EquipStatus).Int - (base1 as EquipStatus).Int;
			int ret = 0;
			if (sub < 0) {
				ret = -1;
			}else if (sub > 0) {
				ret = 1;
			}
			return ret;
		};
	}
	
	public void setSortIntAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			long sub = (base1 as EquipStatus).Int - (base2 as EquipStatus).Int;
			int ret = 0;
			if (sub < 0) {
				ret = -1;
			}else if (sub > 0) {
				ret = 1;
			}
			return ret;
		};
	}
	
	public void setSortAroundDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			EquipStatus status1 = base1 as EquipStatus;
			EquipStatus status2 = base2 as EquipStatus;
			// Orders by the sum Atk + Def + Int. Example: (100, 50, 30) = 180 against (90, 90, 10)
			// = 190 gives sub = 10, so 1, and the 190 card goes first.
			long sub = (status2.Atk + status2.Def + status2.Int) - (status1.Atk + status1.Def + status1.Int);
			int ret = 0;
			if (sub < 0) {
				ret = -1;
			}else if (sub > 0) {
				ret = 1;
			}
			return ret;
		};
	}
	
	public void setSortAroundAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			EquipStatus status1 = base1 as EquipStatus;
			EquipStatus status2 = base2 as EquipStatus;
			long sub = (status1.Atk + status1.Def + status1.Int) - (status2.Atk + status2.Def + status2.Int);
			int ret = 0;
			if (sub < 0) {
				ret = -1;
			}else if (sub > 0) {
				ret = 1;
			}
			return ret;
		};
	}

	public void setSortLevelDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			// The Level, Grade and EquipGrade comparators return the plain difference rather than
			// just its sign. The sort reads any negative or positive value the same way as -1 or
			// 1.
			return (base2 as EquipStatus).Level - (base1 as EquipStatus).Level;
		};
	}
	
	public void setSortLevelAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return (base1 as EquipStatus).Level - (base2 as EquipStatus).Level;
		};
	}
	
	public void setSortGradeDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return (base2 as EquipStatus).Grade - (base1 as EquipStatus).Grade;
		};
	}
	
	public void setSortGradeAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return (base1 as EquipStatus).Grade - (base2 as EquipStatus).Grade;
		};
	}

	public void setSortEquipGradeDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return (base2 as EquipStatus).EquipGrade - (base1 as EquipStatus).EquipGrade;
		};
	}
	
	public void setSortEquipGradeAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return (base1 as EquipStatus).EquipGrade - (base2 as EquipStatus).EquipGrade;
		};
	}

}
