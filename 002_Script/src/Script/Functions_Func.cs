/*
 * Adapts typed delegates of zero to ten parameters into one untyped form that takes an ArrayList
 * and returns an object, so the registry can store and invoke them alike. Each subclass
 * constructor wraps the given delegate in a lambda and stores it in the shared f_ field. When
 * called, the lambda reads argv by position, passes each element through Cast.auto_cast to the
 * declared parameter type, and invokes the delegate. In the suffix after Proxy, a leading 1 marks
 * a delegate returning T and a leading 0 marks a void one, and the remaining digits give the
 * parameter count.
 */
using System.Collections;

namespace Script
{
	public partial class Functions
	{
		
		/// <summary>
		/// Base of every wrapper. f_ is filled only by the subclass constructors shown here.
		/// </summary>
		public class Proxy
		{
			/// <summary>
			/// Untyped signature every wrapper is reduced to. The nested Function delegates in the
			/// subclasses hide this name, but f_ keeps this type, so each lambda assigned to it is
			/// converted to this signature.
			/// </summary>
			protected delegate object Function (ArrayList arg);
			protected Function f_;

			/// <summary>
			/// Forwards argv unchanged to the subclass lambda, which reads it by index; a list
			/// shorter than the proxy's parameter count makes that indexing throw.
			/// </summary>
			public object call (ArrayList argv)
			{
				return f_ (argv);
			}
		}

		public class Proxy00 : Proxy
		{
			public delegate void Function ();

			public Proxy00(Function f)
			{
				// Never reads argv, so the null list that Functions.call passes for zero arguments
				// is accepted.
				f_ = (ArrayList argv)=>{
					f ();
					// Void delegates yield null, so a caller cannot tell this apart from a
					// T-returning function that returned null.
					return null; 
				};
			}
		}
		public class Proxy10<T> : Proxy
		{
			public delegate T Function ();

			public Proxy10(Function f)
			{
				f_ = (ArrayList argv)=>{ 
					// The T result is boxed to object when T is a value type; this lambda also
					// ignores argv.
					return f (); 
				};
			}
		}
		public class Proxy11<T, A1> : Proxy
		{
			public delegate T Function (A1 _1);

			public Proxy11(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Element 0 is converted to A1 before the call; argv needs at least one
					// element, and any extra elements are ignored.
					return f (Cast.auto_cast<A1> (argv [0])); 
				};
			}
		}
		public class Proxy01<A1> : Proxy
		{
			public delegate void Function (A1 _1);

			public Proxy01(Function f)
			{
				f_ = (ArrayList argv)=>{
					f (Cast.auto_cast<A1> (argv [0]));
					return null;
				};
			}
		}
		public class Proxy12<T, A1, A2> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2);

			public Proxy12(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Arguments are converted in index order, argv[0] to A1 and then argv[1] to
					// A2, so if an earlier conversion throws, the later ones and f never run.
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1])); 
				};
			}
		}
		public class Proxy02<A1, A2> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2);

			public Proxy02(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Same two-argument conversion as the returning form, but the result is
					// discarded and null returned.
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1])); 
					return null;
				};
			}
		}
		public class Proxy13<T, A1, A2, A3> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2, A3 _3);

			public Proxy13(Function f)
			{
				f_ = (ArrayList argv)=>{
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2])); 
				};
			}
		}
		public class Proxy03<A1, A2, A3> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2, A3 _3);

			public Proxy03(Function f)
			{
				f_ = (ArrayList argv)=>{
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2])); 
					return null;
				};
			}
		}
		public class Proxy14<T, A1, A2, A3, A4> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2, A3 _3, A4 _4);

			public Proxy14(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Same positional pattern for four parameters: argv[3] feeds A4.
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3])); 
				};
			}
		}
		public class Proxy04<A1, A2, A3, A4> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2, A3 _3, A4 _4);

			public Proxy04(Function f)
			{
				f_ = (ArrayList argv)=>{
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3])); 
					return null;
				};
			}
		}
		public class Proxy15<T, A1, A2, A3, A4, A5> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5);

			public Proxy15(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Five parameters: argv[0] through argv[4] map to A1 through A5 in that order.
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4])); 
				};
			}
		}
		public class Proxy05<A1, A2, A3, A4, A5> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5);

			public Proxy05(Function f)
			{
				f_ = (ArrayList argv)=>{
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4])); 
					return null;
				};
			}
		}
		public class Proxy16<T, A1, A2, A3, A4, A5, A6> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6);

			public Proxy16(Function f)
			{
				f_ = (ArrayList argv)=>{
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5])); 
				};
			}
		}
		public class Proxy06<A1, A2, A3, A4, A5, A6> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6);

			public Proxy06(Function f)
			{
				f_ = (ArrayList argv)=>{
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5])); 
					return null;
				};
			}
		}
		public class Proxy17<T, A1, A2, A3, A4, A5, A6, A7> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6, A7 _7);

			public Proxy17(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Seven parameters read argv[0] to argv[6]; Functions.call looks this up with
					// an argument count of 7, so the list length matches exactly.
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5]), Cast.auto_cast<A7> (argv [6])); 
				};
			}
		}
		public class Proxy07<A1, A2, A3, A4, A5, A6, A7> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6, A7 _7);

			public Proxy07(Function f)
			{
				f_ = (ArrayList argv)=>{
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5]), Cast.auto_cast<A7> (argv [6])); 
					return null;
				};
			}
		}
		public class Proxy18<T, A1, A2, A3, A4, A5, A6, A7, A8> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6, A7 _7, A8 _8);

			public Proxy18(Function f)
			{
				f_ = (ArrayList argv)=>{
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5]), Cast.auto_cast<A7> (argv [6]), Cast.auto_cast<A8> (argv [7])); 
				};
			}
		}
		public class Proxy08<A1, A2, A3, A4, A5, A6, A7, A8> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6, A7 _7, A8 _8);

			public Proxy08(Function f)
			{
				f_ = (ArrayList argv)=>{
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5]), Cast.auto_cast<A7> (argv [6]), Cast.auto_cast<A8> (argv [7])); 
					return null;
				};
			}
		}
		public class Proxy19<T, A1, A2, A3, A4, A5, A6, A7, A8, A9> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6, A7 _7, A8 _8, A9 _9);

			public Proxy19(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Nine parameters read argv[0] to argv[8] and return f's result as object.
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5]), Cast.auto_cast<A7> (argv [6]), Cast.auto_cast<A8> (argv [7]), Cast.auto_cast<A9> (argv [8])); 
				};
			}
		}
		public class Proxy09<A1, A2, A3, A4, A5, A6, A7, A8, A9> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6, A7 _7, A8 _8, A9 _9);

			public Proxy09(Function f)
			{
				f_ = (ArrayList argv)=>{
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5]), Cast.auto_cast<A7> (argv [6]), Cast.auto_cast<A8> (argv [7]), Cast.auto_cast<A9> (argv [8])); 
					return null;
				};
			}
		}
		public class Proxy110<T, A1, A2, A3, A4, A5, A6, A7, A8, A9, A10> : Proxy
		{
			public delegate T Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6, A7 _7, A8 _8, A9 _9, A10 _10);

			public Proxy110(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Ten is the largest parameter count here; argv[9] feeds A10, and the registry
					// key for this class starts with the prefix 110.
					return f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5]), Cast.auto_cast<A7> (argv [6]), Cast.auto_cast<A8> (argv [7]), Cast.auto_cast<A9> (argv [8]), Cast.auto_cast<A10> (argv [9])); 
				};
			}
		}
		public class Proxy010<A1, A2, A3, A4, A5, A6, A7, A8, A9, A10> : Proxy
		{
			public delegate void Function (A1 _1, A2 _2, A3 _3, A4 _4, A5 _5, A6 _6, A7 _7, A8 _8, A9 _9, A10 _10);

			public Proxy010(Function f)
			{
				f_ = (ArrayList argv)=>{
					// Void ten-parameter form, registered under the prefix 010; it returns null
					// after the call.
					f (Cast.auto_cast<A1> (argv [0]), Cast.auto_cast<A2> (argv [1]), Cast.auto_cast<A3> (argv [2]), Cast.auto_cast<A4> (argv [3]), Cast.auto_cast<A5> (argv [4]), Cast.auto_cast<A6> (argv [5]), Cast.auto_cast<A7> (argv [6]), Cast.auto_cast<A8> (argv [7]), Cast.auto_cast<A9> (argv [8]), Cast.auto_cast<A10> (argv [9])); 
					return null;
				};
			}
		}

	}
}
