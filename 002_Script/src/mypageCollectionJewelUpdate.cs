/*
 * Subclass of mypageUpdate2 that adds only an empty constructor.
 */
using UnityEngine;

public class mypageCollectionJewelUpdate : mypageUpdate2 {
  public mypageCollectionJewelUpdate() {
  }
}
