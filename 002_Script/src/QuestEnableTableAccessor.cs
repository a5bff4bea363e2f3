/*
 * Hands out one enable table per quest type, loading each on first request and then caching it by
 * type. For example, Type.Random loads "quest_2_enable.json" under the table name
 * "quest_2_enable".
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestEnableTableAccessor : TableAccessorCore
{
  public enum Type
  {
    Story = 1,
    Random = 2,
    Event = 3,
  }

  private Dictionary<Type, Table> questEnableTables_ = new Dictionary<Type, Table>();

  private static readonly string questTableFileName_g = "quest_{0}_enable.json";

  public Table get(Type type)
  {
    if (!questEnableTables_.ContainsKey(type))
    {
      string filename = string.Format(questTableFileName_g, (int)type);
      questEnableTables_.Add(type, new Table(filename));
    }
    return questEnableTables_[type];
  }

  public class Table : TableAccessorCore
  {
    public Table(string filename)
    {
      reset(filename, System.IO.Path.GetFileNameWithoutExtension(filename));
    }
  }
}
