using System.Collections;

/// <summary>
/// Status of one kind of tactics card: how many are held, with its rarity and category from the
/// tactics table.
/// </summary>
public class TacticsStatus : CardStatus {
	private const string amountKey_ = "amount";

	public TacticsStatus(string id, Hashtable statusTable, TacticsTableAccessor tacticsTable) {
		Id = id;
		Amount = new HashAccessor(statusTable).getInt(amountKey_);
		Rarity = tacticsTable.getRarity(id);
		Category = tacticsTable.getCategory(id);
	}

	public TacticsStatus(TacticsStatus other) {
		Id = other.Id;
		isInitPostSearch = other.isInitPostSearch;
		Amount = other.Amount;
		Rarity = other.Rarity;
		Category = other.Category;
	}

	public int Amount {
		get; set;
	}

	public string Rarity {
		get; set;
	}

	public TacticsTableAccessor.CategoryType Category {
		get; set;
	}
}
