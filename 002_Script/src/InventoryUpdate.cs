/*
 * Serves as the base class for inventory page data, keeping items in three stages. list_ holds
 * everything, filter_ the classified subset, and sort_ the display order. The base filterItems
 * copies list_ unchanged, and sortItems rebuilds sort_ from filter_ according to sortType_.
 * filterItems must run before sortItems, because sortItems reads only filter_. The page, item and
 * classify hooks are empty here for subclasses to fill.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class InventoryUpdate
{
    public enum InventorySortType {
        normal = 0,
        grade,
        size
    }

    protected InventoryWindow win_;
    protected GameObject prefabItem_;
    protected List<InventoryItemObject> list_;      // root
    protected List<InventoryItemObject> filter_;    // classify
    protected List<InventoryItemObject> sort_;      // sort
    protected Hashtable items_ = null;

    public InventorySortType sortType_;

    public InventoryUpdate() {
        list_ = new List<InventoryItemObject>();
        filter_ = new List<InventoryItemObject>();
        sort_ = new List<InventoryItemObject>();
        sortType_ = InventorySortType.normal;
    }

    public virtual void init( PageObject pageObj, int filterIndex ) {}
    public virtual void initPage( PageObject pageObj, int cnt ) {}

    public virtual int update( PageObject pageObj ) { return 0; }

    public virtual void removeItem( string id ) {}
    /// <summary>
    /// The base ignores the given ids and only empties list_.
    /// </summary>
    public virtual void resetItems( string[] list ) {
        list_.Clear();
    }

    public virtual void filterItems() {
        filter_.Clear();
        for(int i=0; i<list_.Count; i++) {
            filter_.Add( list_[i] );
        }
    }
    
    public int FilterIndex { get; set; }

    public int MapId { get; set; }
    
    /// <summary>
    /// Resorts only when the type actually changes and reports whether it did; setting the current
    /// type again leaves sort_ as it is.
    /// </summary>
    public bool setSort( InventorySortType sortType ) {
        bool check = false;
        if( sortType_ != sortType ) {
            sortType_ = sortType;
            sortItems();
            check = true;
        }

        return check;
    }

    public virtual void sortItems() {
        switch( sortType_ ) {
            case InventorySortType.normal:
                sortNormal();
                break;
            case InventorySortType.grade:
                sortGrade();
                break;
            case InventorySortType.size:
                sortSize();
                break;
        }
    }

    /// <summary>
    /// Each sort empties sort_ and returns false when nothing passed the filter.
    /// </summary>
    protected bool sortNormal() {
        sort_.Clear();
        if( filter_.Count == 0 ) {
            return false;
        }

        for(int i=0; i<filter_.Count; i++) {
            sort_.Add( filter_[i] );
        }
        return true;
    }

    /// <summary>
    /// Ascending insertion sort on Grade*1000 + Level, so grade decides first as long as Level
    /// stays below 1000: grade 1 level 30 gives 1030 and comes before grade 2 level 5 at 2005. A
    /// new minimum goes to the front, and a key at or above the maximum goes to the end. Any other
    /// entry goes before the first strictly larger one, so equal keys keep their filter order.
    /// </summary>
    protected bool sortGrade() {
        sort_.Clear();
        if( filter_.Count == 0 ) {
            return false;
        }

        InventoryItemObject obj = filter_[0];
        List<InventoryItemObject> tmp = new List<InventoryItemObject>();
        tmp.Add( filter_[0] );
        int min = obj.Grade*1000 + obj.Level;
        int max = obj.Grade*1000 + obj.Level;
        for(int i=1; i<filter_.Count; i++) {
            obj = filter_[i];
            int g = obj.Grade*1000 + obj.Level;
            if( min > g ) {
                tmp.Insert( 0, obj );
                min = obj.Grade*1000 + obj.Level;
                continue;
            }
            if( max <= g ) {
                tmp.Add( obj );
                max = obj.Grade*1000 + obj.Level;
                continue;
            }

            // 小 -> 大
            for( int j=0; j<tmp.Count; j++ ) {
                InventoryItemObject tm = tmp[j];
                int grade = tm.Grade*1000 + tm.Level;
                if( grade > g ) {
                    tmp.Insert( j, obj );
                    break;
                }
            }
        }

        for(int i=0; i<tmp.Count; i++) {
            sort_.Add( tmp[i] );
        }

        return true;
    }

    /// <summary>
    /// Uses the same insertion scheme as sortGrade, keyed on Size alone.
    /// </summary>
    protected bool sortSize() {
        sort_.Clear();
        if( filter_.Count == 0 ) {
            return false;
        }

        InventoryItemObject obj = filter_[0];
        List<InventoryItemObject> tmp = new List<InventoryItemObject>();
        tmp.Add( filter_[0] );
        int min = obj.Size;
        int max = obj.Size;
        for(int i=1; i<filter_.Count; i++) {
            obj = filter_[i];
            if( min > obj.Size ) {
                tmp.Insert( 0, obj );
                min = obj.Size;
                continue;
            }
            if( max <= obj.Size ) {
                tmp.Add( obj );
                max = obj.Size;
                continue;
            }

            // 小 -> 大
            for( int j=0; j<tmp.Count; j++ ) {
                InventoryItemObject tm = tmp[j];
                if( tm.Size > obj.Size ) {
                    tmp.Insert( j, obj );
                    break;
                }
            }
        }

        for(int i=0; i<tmp.Count; i++) {
            sort_.Add( tmp[i] );
        }

        return true;
    }

    public virtual void changeClassify( PageObject pageObj, InventoryClassify.InventoryClassifyId id ) {}
    public virtual void enableClassify() {}
    public virtual void disableClassify() {}

}
