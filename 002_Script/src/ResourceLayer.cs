/*
 * Hands out Unity layers 8 to 31 one at a time and takes them back. The static bitmask NoUseMask_g
 * is shared by all callers, and a set bit in it means that layer is free. allocateLayer asks
 * searchEmptyLayer for the highest free layer that has no name in the project, then clears that
 * layer's bit. releaseLayer sets the bit again.
 */
using UnityEngine;

//------------------------------------------------------------------------------
//
// レイヤーでの座標管理
//
//------------------------------------------------------------------------------
public class ResourceLayer
{
    // Fieldの使用限界値（31で最大使用値）
    private const int useMaskMax_g = 31;
    // Fieldの使用限界値（０−７は通常使われるため）
    private const int useMaskMin_g = 8;
    // Fieldの利用状態（１である場合はTPS未使用であるレイヤーとして扱う）
    private static uint NoUseMask_g = 0xFFFFFF00;

    public ResourceLayer()
    {
    }

    //==========================================================================
    // 未使用チャンネルのField番号（未使用チャンネルがない場合は-1が返ってくる）
    // TPS専用
    //一番大きい番号から登録する
    public static int allocateLayer()
    {
        int no = searchEmptyLayer();
        // A failed search gives -1, which leaves the mask unchanged. For example, if layer 31 is
        // unnamed and free, the mask goes from 0xFFFFFF00 to 0x7FFFFF00 and 31 is returned.
        if(no > 0) {
            // 使用が確定したFieldを更新
            NoUseMask_g &= ~(1u << no);
        }

        return no;
    }

    //==========================================================================
    //
    public static void releaseLayer(int no)
    {
        // Numbers outside 8 to 31, including a -1 from a failed allocation, are ignored.
        if (useMaskMin_g <= no && no <= useMaskMax_g) {
            uint mask = (1u << no);
            if ((NoUseMask_g & mask) <= 0) {
                NoUseMask_g |= mask;
            }
        }
    }
    
    //==========================================================================
    // Field画面一番大きい番号の未使用チャンネルを取得する
    // TPS専用
    private static int searchEmptyLayer()
    {
        // 最大のField番号から探す
        int no = useMaskMax_g;
        // Stops at the first layer, counting down from 31, that has no name and whose bit is still
        // set.
        for(; no >= useMaskMin_g; no--) {
            // 名前の文字数で利用状態比較した方が速い
            if (LayerMask.LayerToName(no).Length <= 0 && ((NoUseMask_g & (1 << no)) > 0)) {
                break;
            }
        }
        // The loop went below 8 without finding a match.
        if (no < useMaskMin_g) {
            no = -1;
        }

        return no;
    }
}
