/*
 * Writes a Hashtable tree to the console with one entry per line as key(type) = value(type).
 * Values that are exactly Hashtable recurse inside braces, indented one more space per level, and
 * null values print as null.
 */
using System;
using System.Collections;
using System.Text;

namespace IgBinary
{
    class PrettyPrinter
    {
        public PrettyPrinter() {}

        public static void print(Hashtable v, int tab = 0)
        {
            StringBuilder builder = new StringBuilder();
            for (int j = 0; j < tab; ++j)
            {
                builder.Append(" ");
            }
            foreach (DictionaryEntry entry in v)
            {
                Console.Write(builder.ToString());
                print(entry.Key);
                Console.Write(" = ");
                if (entry.Value == null)
                {
                    Console.Write("null");
                }
                else if (entry.Value.GetType() == typeof(Hashtable))
                {
                    Console.WriteLine("{");
                    print((Hashtable)entry.Value, tab + 1);
                    Console.Write(builder.ToString());
                    Console.Write("}");
                }
                else
                {
                    print(entry.Value);
                }
                Console.WriteLine(string.Empty);
            }
        }

        /// <summary>
        /// Keys and values reach here non-null, since print(Hashtable) handles null values before
        /// calling it and Hashtable keys cannot be null.
        /// </summary>
        public static void print(object v)
        {
            Console.Write(v.ToString() + "(" + v.GetType().ToString() + ")");
        }
    }

}
