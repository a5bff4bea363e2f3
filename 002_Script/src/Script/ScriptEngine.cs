/*
 * Registers the script interpreter's built-in functions and hooks, and defines the call-state
 * stack and variable table it runs on. StanderdLibrary.setup fills Interpreter's static print,
 * error and file-loading delegates, then binds named functions into the environment's function
 * table. The wait functions are coroutines that yield once per frame until their condition holds.
 * StateStack keeps one State per nested block, each holding a program counter over XML sibling
 * nodes, its Environment and its depth. Variables is a string-keyed object store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Script;
using static Script.Parser;

namespace Script
{
    // NOTE : 標準ライブラリ用クラス。
    public static class StanderdLibrary
    {
        public static DebugLogWindow debugLog_g;
        /// <summary>
        /// Passed as the group argument of each loadFile request; starts empty.
        /// </summary>
        public static string loadingFileGroup_g = string.Empty;

        public static void setup(Environment env)
        {
            if (null == debugLog_g)
                debugLog_g = null;
            
            // Print and error hooks both go to print, so errors appear in the same log window or
            // Unity console as ordinary output.
            Interpreter.debugPrint_g = print;
            Interpreter.debugError_g = print;
            Interpreter.loadFile_g = loadFile;
            Interpreter.loadLocalFile_g = loadLocalFile;

            // In each proxy name the first digit matches the return (0 for void, 1 for a value)
            // and the second the parameter count, with the return type first among the generic
            // arguments.
            Functions functions = env.Funcstion;

            functions.bind(
                "print",
                new Functions.Proxy01<string>.Function(print)
            );

            functions.bind(
                "rand",
                new Functions.Proxy12<int, int, int>.Function(rand)
            );

            functions.bind(
                "waitLoad",
                new Functions.Proxy10<IEnumerator>.Function(waitLoad)
            );
            
            functions.bind(
                "waitFrame",
                new Functions.Proxy11<IEnumerator, int>.Function(waitFrame)
            );

            functions.bind(
                "waitSec",
                new Functions.Proxy11<IEnumerator, float>.Function(waitSec)
            );

            functions.bind(
                "waitKey",
                new Functions.Proxy10<IEnumerator>.Function(waitKey)
            );
            
            functions.bind(
                "loadResources",
                new Functions.Proxy11<IEnumerator, string>.Function(loadResources)
            );
        }
        
        private static IEnumerator waitLoad()
        {
            while(Loader.IsSomethingLoading)
                yield return 0;
        }
        
        /// <summary>
        /// Yields frame + 1 times: with frame 2, count passes the test at 0, 1 and 2 before 3
        /// fails; frame 0 yields once, a negative value not at all.
        /// </summary>
        private static IEnumerator waitFrame(int frame)
        {
            int count = 0;
            while(count++ <= frame)
                yield return null;
        }

        /// <summary>
        /// Uses real time since startup, so the wait still ends while Time.timeScale is 0; a
        /// non-positive sec ends without yielding.
        /// </summary>
        private static IEnumerator waitSec(float sec)
        {
            float started = Time.realtimeSinceStartup;
            while(Time.realtimeSinceStartup < (started + sec))
                yield return null;		
        }

        /// <summary>
        /// The yield comes before the loop test, so at least one frame passes; the loop ends after
        /// the first frame in which Space, Return or the left mouse button is released.
        /// </summary>
        private static IEnumerator waitKey()
        {
			bool isInput = false;
			do
			{
				isInput = Input.GetKeyUp(KeyCode.Space);
				isInput |= Input.GetKeyUp(KeyCode.Return);
				isInput |= Input.GetMouseButtonUp(0);
				yield return null;
			}
			while(!isInput);
        }
        
        private static IEnumerator loadResources(string name)
        {
            yield return SceneResources.load(name, typeof(object));
        }

		public static string getFullPathName(string filename)
		{
			if (null == filename || string.Empty == filename) {
				Debug.Break ();
				return string.Empty;
			}
			return AssetPathConverter.convertUnity3dUrl (filename);
		}

		public static string getScriptFullPathName(string filename)
		{
			if (null == filename || string.Empty == filename) {
				Debug.Break ();
				return string.Empty;
			}

			// Names starting with stq or scr keep their first two underscore parts, others only
			// the first: stq_01_x becomes stq_01, abc_x becomes abc.
			string[] names = filename.Split('_');
			if (filename.StartsWith("stq") || filename.StartsWith("scr")) {
				string tmpName = names [0] + "_" + names [1];
				return AssetPathConverter.convertUnity3dUrl (tmpName);
			}
			else {
				return AssetPathConverter.convertUnity3dUrl (names [0]);
			}
		}
        
		/// <summary>
		/// The loader reports through a callback, so this polls res every frame, then yields the
		/// loaded object last for the caller to read from Current.
		/// </summary>
		private static IEnumerator loadFile(string filename, string resourceName)
		{
            Object res = null;
            ServiceLocator<AsyncAssetLoader>.Instance.loadObject(
                getScriptFullPathName(filename),
                resourceName,
                loadingFileGroup_g,
				(Object result) => {
					res = result;
				});

            while (null == res)
                yield return null;

            yield return res;
		}

        private static string loadDevFile(string name)
        {
            string devFilePath = "file://" + Application.dataPath + 
                "/../../../scripts/" + name;

            return SimpleLoader.loadText(devFilePath);
        }
        
		/// <summary>
		/// The first three characters give the category and the rest of the first underscore part
		/// the target folder, so scr012_a maps to scr/012/scr012_a.txt.
		/// </summary>
		private static IEnumerator loadLocalFile(string fileName)
		{
            string rootDir = Application.streamingAssetsPath;

            var names = fileName.Split('_');
            if(0 == names.Length)
            {
                Debug.LogError("error: invalid filename:" + fileName);
                Debug.Break();
                yield break;
            }

            var categoryDir = fileName.Substring(0, 3);
            var targetDir = names[0].Substring(3);

            var name = categoryDir + "/" + targetDir + "/" + fileName + ".txt";
            
			string filePath = rootDir + "/" + name;

            string result = string.Empty;

            // Paths that already carry a scheme are fetched with WWW; otherwise the text comes
            // from the dev scripts folder or from dataPath/scripts, depending on the config.
            if(filePath.Contains("://"))
            {
                WWW www = new WWW(filePath);
                while(!www.isDone)
                    yield return null;
                    
                result = www.text;
            }
            else
            {
                Configs config = ServiceLocator<Configs>.Instance;

                if(config.IsLocalDevelopMode)
                {
                    result = loadDevFile(name);
                }
                else
                {
                    filePath = "file://" + Application.dataPath + "/scripts/" + name;
                    WWW www = new WWW(filePath);
                    while(!www.isDone)
                        yield return null;
                        
                    result = www.text;
                }
            }
            
            yield return result;
		}
	
		private static void print(string str)
		{
			if(null != debugLog_g)
				debugLog_g.print(str);
			else
				Debug.Log(str);
		}
	
		/// <summary>
		/// Unity's integer Random.Range excludes max, so rand(1, 6) gives 1 to 5.
		/// </summary>
		private static int rand(int min, int max)
		{
			return Random.Range(min, max);
		}
	}
	
	/// <summary>
	/// clear drops every pushed state and puts the root back, so the stack is never empty after
	/// construction.
	/// </summary>
	public class StateStack
	{
		public StateStack(State top)
		{
			top_ = top;
			clear();
		}

		public class State
		{
			public State(XmlNode node, Environment env, int depth)
			{
				this.Pc = node;
				this.Env = env;
				this.Depth = depth;
				
				this.CompareFlag = false;
				
				this.YieldInstruction = null;
				
				// NOTE : 現在の状態を保持する変数をセット
				this.Env.Variable["this"] = this;
			}
			
			/// <summary>
			/// Moves to the next sibling; once past the last node Pc stays null.
			/// </summary>
			public XmlNode next()
			{
				this.Pc = this.Pc != null ? this.Pc.NextSibling : null;
				return this.Pc;
			}
			
			/// <summary>
			/// Anything that is not an XmlNode sets Pc to null.
			/// </summary>
			public XmlNode jump(object node)
			{
				this.Pc = node as XmlNode;
				return this.Pc;
			}
			
			public XmlNode Pc
			{
				get;private set;
			}
			
			public Environment Env
			{
				get;private set;
			}
			
			public int Depth
			{
				get;private set;
			}
			
			public bool CompareFlag
			{
				get;set;
			}
			
			public IEnumerator YieldInstruction
			{
				get;set;
			}
		}
		
		public void clear()
		{
			stack_.Clear();
			stack_.Push(this.top_);
		}
		
		public State peek()
		{
			if(0 == stack_.Count)
				return null;
			
			return stack_.Peek();
		}
		
		/// <summary>
		/// Depth is the count before the push, so the first state above the root gets 1.
		/// </summary>
		public State push(XmlNode top, Environment env)
		{
			int currentDepth = stack_.Count;
			var currentState = peek();

			var newState = new State(top, env, currentDepth);
			stack_.Push(newState);
			
			return newState;
		}
		
		/// <summary>
		/// A state with Depth 0 is never popped, so the root must be built with depth 0 for this
		/// guard to stop at it.
		/// </summary>
		public State pop()
		{
			var current = peek();
			if(null == current) return current;

			// NOTE : スタックルートの場合は何もしない
			if(0 == current.Depth) return current;
			
			stack_.Pop();
			return peek();
		}
		
		private Stack<State> stack_ = new Stack<State>();
		private State top_;
	}
	
	/// <summary>
	/// Missing keys read as null, so isExist is the way to tell an absent key from one holding
	/// null; setting adds or overwrites.
	/// </summary>
	public class Variables
	{
		public Variables()
		{
		}
		
		public object this[string key]
		{
			get
			{
				if(!collection_.ContainsKey(key))
					return null;
				else
					return collection_[key];
			}

			set
			{
				if(!collection_.ContainsKey(key))
					collection_.Add(key, value);
				else
					collection_[key] = value;
			}
		}
		
		public bool isExist(string key)
		{
			return collection_.ContainsKey(key);
		}

		public void remove(string key)
		{
			if(!isExist(key))
				return;
			
			collection_.Remove(key);
		}

		public void clear()
		{
			collection_.Clear();
		}
		
		private Dictionary<string, object> collection_ = new Dictionary<string, object>();
	}
}
