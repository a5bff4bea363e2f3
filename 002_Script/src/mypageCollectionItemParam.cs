/// <summary>
/// Holds one collection item's id, held count and position number. reward() takes one from Num and
/// reward(offset) adds a signed amount. setup leaves SeriesTotalNum for the caller to set.
/// </summary>
public class mypageCollectionItemParam {
  public mypageCollectionItemParam() {
  }

  public string ItemId {
    get;
    set;
  }

  public int Num {
    get;
    set;
  }

  public int No {
    get;
    set;
  }

  public int SeriesTotalNum {
    get;
    set;
  }

  public void setup( string itemId, int num, int no ) {
    ItemId = itemId;
    Num = num;
    No = no;
  }

  public void reward() {
    Num--;
  }

  public void reward( int offset ) {
    Num += offset;
  }
}
