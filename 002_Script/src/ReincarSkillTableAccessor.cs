/*
 * Reads reincarnation skill rows from reincarSkill.json. Each row holds parallel grade and param
 * arrays. indexOf finds the column that applies to a grade, and getGrade and getParam then read
 * that column by index. The single-field getters return null when the key has no row.
 */
using System.Collections;

/// <summary>
/// 転生スキルのテーブルアクセサ
/// </summary>
public class ReincarSkillTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "reincarSkill.json";

    // コンストラクタ
    public ReincarSkillTableAccessor()
    {
        setup();
    }

    // セットアップ
    public void setup()
    {
        reset(tableFilename_g, "reincarSkill");
    }

    /// <summary>
    /// プライマリキーの取得.
    /// IDの取得 キーとはほぼ同一
    /// </summary>
    public string getId(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        return (string)data["id"];
    }

    /// <summary>
    /// スキル名・日本語前提
    /// </summary>
    public string getNameId(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        // Returns the stored message id for the name, not resolved text.
        return (string)data["nameId"];
    }

    /// <summary>
    /// 解説文・日本語前提
    /// </summary>
    public string getDescId(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        return (string)data["descId"];
    }

    /// <summary>
    /// 戦闘種別リスト
    /// </summary>
    public ArrayList getBattleTypeArray(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        return (ArrayList)data["battleType"];
    }

    /// <summary>
    /// グレードリスト
    /// </summary>
    public ArrayList getGradeArray(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        return (ArrayList)data["grade"];
    }

    /// <summary>
    /// パラメータリスト
    /// </summary>
    public ArrayList getParamArray(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return null;
        }
        return (ArrayList)data["param"];
    }

    /// <summary>
    /// 指定したグレードに適用される、
    /// テーブルの左からの指定番目のインデックスを取得する
    /// </summary>
	public int indexOf(string key, int grade)
    {
        // Scans from the last column to the first and returns the highest index whose grade
        // threshold is at most the given grade. With thresholds [1, 3, 5] and grade 4, index 2
        // fails because 5 > 4 and index 1 matches; grade 0 returns -1.
        ArrayList gradeArray = getGradeArray(key);
        if (gradeArray != null)
        {
            for (int i = gradeArray.Count - 1; 0 <= i; i--)
            {
                if ((int)((double)gradeArray[i]) <= grade)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// 指定したスキルのi番目の数値グレードを取得する
    /// </summary>
    public int getGrade(string key, int i)
    {
        // Has no row check, so the key must exist and i must be a valid column, such as a
        // non-negative result from indexOf.
        return (int)((double)getGradeArray(key)[i]);
    }

    /// <summary>
    /// 指定したスキルのi番目の数値パラメータを取得する
    /// </summary>
    public int getParam(string key, int i)
    {
        // Reads param at the same column index that indexOf returned for a grade, under the same
        // preconditions as getGrade.
        return (int)((double)getParamArray(key)[i]);
    }
}
