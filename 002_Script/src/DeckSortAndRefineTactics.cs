/// <summary>
/// Sorts and filters the tactics card list held in tactics, in the same way as the equipment
/// variant. Start maps each tactics SortRefine value to a setter in callList_ before calling
/// startUp. Each setter stores a comparator or predicate in the sortFunc_ or refineFunc_ slot at
/// the calling parent button's index in its list. sort() lets the first slot with a non-zero result
/// decide, and refine() keeps a card only when every non-null predicate accepts it. The rarity and
/// category setters delegate to private helpers that capture the wanted value.
/// </summary>
public class DeckSortAndRefineTactics : DeckSortAndRefine {
	public DeckConflateCards_Tactics tactics;
	
	private TacticsTableAccessor tacticsTable_;
	
	void Start()
	{
		tacticsTable_ = Singleton<TacticsTableAccessor>.Instance;
		
		callList_ = new System.Collections.Generic.Dictionary<SortRefine, SortCall>{
			{SortRefine.TacticsNameAcc, 		new SortCall(setSortNameAcc) },
			{SortRefine.TacticsNameDec, 		new SortCall(setSortNameDec) },
			{SortRefine.TacticsAmountDec, 		new SortCall(setSortAmountDec) },
			{SortRefine.TacticsAmountAcc, 		new SortCall(setSortAmountAcc) },

			{SortRefine.TacticsAllRef, 			new SortCall(setRefineAll) },
			{SortRefine.TacticsRarityRefC, 		new SortCall(setRefineRarityC) },
			{SortRefine.TacticsRarityRefB, 		new SortCall(setRefineRarityB) },
			{SortRefine.TacticsRarityRefA, 		new SortCall(setRefineRarityA) },
			{SortRefine.TacticsRarityRefS, 		new SortCall(setRefineRarityS) },
			{SortRefine.TacticsRarityRefSS, 	new SortCall(setRefineRaritySS) },
			{SortRefine.TacticsCategoryRefAtk, 	new SortCall(setRefineCategoryAtk) },
			{SortRefine.TacticsCategoryRefDef, 	new SortCall(setRefineCategoryDef) },
			{SortRefine.TacticsCategoryRefEtc, 	new SortCall(setRefineCategoryEtc) },
		};
	
		startUp();
	}
	
	protected override void sort()
	{
		tactics.Sort((x, y) => {
			int order = 0;
			// A slot that returns 0 passes the decision to the next slot, and if all slots tie the
			// result is 0.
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
	
	protected override void refine()
	{
		tactics.Refine((x) => {
			bool refine = true;
			foreach (RefineFunc func in refineFunc_) {
				if(func != null){
					refine &= func(x);
				}
			}
			return refine;
		});
	}
	
	public void setSortAmountDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			// Example: Amount 3 as base1 and 7 as base2 gives 7 - 3 = 4, which is positive, so the
			// 7 card sorts first.
			return ((TacticsStatus)base2).Amount - ((TacticsStatus)base1).Amount;
		};
	}
	
	public void setSortAmountAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return ((TacticsStatus)base1).Amount - ((TacticsStatus)base2).Amount;
		};
	}
	
	public void setSortNameAcc(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			// Name order comes from tacticsTable_.getYomiSortId, looked up by Id on each
			// comparison rather than read from a field of the card.
			return tacticsTable_.getYomiSortId(base1.Id) - tacticsTable_.getYomiSortId(base2.Id);
		};
	}
	
	public void setSortNameDec(DeckSortAndRefineParentButton parentButton)
	{
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return tacticsTable_.getYomiSortId(base2.Id) - tacticsTable_.getYomiSortId(base1.Id);
		};
	}
	
	public void setSortDefault(DeckSortAndRefineParentButton parentButton)
	{
		// Every pair ties, so this slot never decides and later slots order the cards. It is not
		// among the callList_ entries.
		sortFunc_[sortParentList_.IndexOf(parentButton)] = (base1, base2) => {
			return 0;
		};
	}
	
	public void setRefineAll(DeckSortAndRefineParentButton parentButton)
	{
		// refine() skips a null slot, which removes this button's filter.
		refineFunc_[refineParentList_.IndexOf(parentButton)] = null;
	}
	
	private void setRefineRarity(string rarity, DeckSortAndRefineParentButton parentButton)
	{
		refineFunc_[refineParentList_.IndexOf(parentButton)] = (x) => {
			// This is an exact string match on the captured rarity, so an "S" filter does not keep
			// "SS" cards.
			return ((TacticsStatus)x).Rarity == rarity;
		};
	}
	
	private void setRefineCategory(TacticsTableAccessor.CategoryType category, DeckSortAndRefineParentButton parentButton)
	{
		refineFunc_[refineParentList_.IndexOf(parentButton)] = (x) => {
			// Keeps cards whose Category equals the captured category.
			return ((TacticsStatus)x).Category == category;
		};
	}
	
	public void setRefineRarityC(DeckSortAndRefineParentButton parentButton)
	{
		setRefineRarity("C", parentButton); 
	}
	
	public void setRefineRarityB(DeckSortAndRefineParentButton parentButton)
	{
		setRefineRarity("B", parentButton); 
	}
	
	public void setRefineRarityA(DeckSortAndRefineParentButton parentButton)
	{
		setRefineRarity("A", parentButton); 
	}
	
	public void setRefineRarityS(DeckSortAndRefineParentButton parentButton)
	{
		setRefineRarity("S", parentButton); 
	}
	public void setRefineRaritySS(DeckSortAndRefineParentButton parentButton)
	{
		setRefineRarity("SS", parentButton); 
	}
	
	public void setRefineCategoryAtk(DeckSortAndRefineParentButton parentButton)
	{
		setRefineCategory(TacticsTableAccessor.CategoryType.attack, parentButton); 
	}
	
	public void setRefineCategoryDef(DeckSortAndRefineParentButton parentButton)
	{
		setRefineCategory(TacticsTableAccessor.CategoryType.defence, parentButton); 
	}
	
	public void setRefineCategoryEtc(DeckSortAndRefineParentButton parentButton)
	{
		setRefineCategory(TacticsTableAccessor.CategoryType.etc, parentButton); 
	}
	
}
