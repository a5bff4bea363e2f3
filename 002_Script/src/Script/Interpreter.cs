/*
 * Runs a script held as an XML syntax tree inside a Unity coroutine. load, or Parser in local
 * develop mode, builds the tree and a string table, and play starts process on a helper
 * GameObject. dispatch then walks the statements through a stack of states whose program counters
 * move over XML nodes. Statements and expressions are looked up by element name in two delegate
 * maps and run as nested iterators, and every yield return null below is passed up to the
 * coroutine driving process. Expression values travel through the shared evalResult_ field rather
 * than return values. Most handlers stop once the sticky isError_ flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.Xml;
using Ionic.Zlib;

namespace Script {
	using UnityEngine;

	public class Interpreter {

		private const int leftNodeId_g = 0;
		private const int rightNodeId_g = 1;
		private const int nodeIdCount_g = 2;
		/// <summary>
		/// Tolerance for eq and ne on numbers: two values whose gap is at most 0.00001 compare
		/// equal, so 2.000004 eq 2 is true.
		/// </summary>
		private const double epsilon_g = 0.00001;
		private const string idAttributeName_g = "id";
		private const string lineAttributeName_g = "line";
		private const string prefixAttributeName_g = "prefix";
		private const string labelTagName_g = "label";
		private const string functionTagName_g = "function";
		/// <summary>
		/// Statement count after which dispatch forces a wait. Yields inside statements do not
		/// reset the count, so every 100001st statement is followed by one WaitForFixedUpdate.
		/// </summary>
		private const int oneFrameProcessingLimit_g = 100000;
		/// <summary>
		/// Appended to the script prefix to name its string table, so prefix "abc" loads the
		/// resource "abc_stringtable.json" next to the script.
		/// </summary>
		private const string messageFileSuffixName_g = "_stringtable.json";

		/// <summary>
		/// Maps each loaded or imported prefix to the XML node it added. A prefix already present
		/// makes import return at once, so a file is merged into the tree only once.
		/// </summary>
		private Dictionary<string, XmlNode> importCollection_ = new Dictionary<string, XmlNode>();
		private Environment globalEnvironment_;
		/// <summary>
		/// Stack of execution states. The top state's program counter is the node dispatch runs
		/// next, and gosub and script function calls push onto it.
		/// </summary>
		private StateStack stateStack_;
		private XmlDocument syntaxTree_;
		private OneTimeCoroutineCaller worker_;
		/// <summary>
		/// Function definition elements keyed by Functions.createKey(id, true, 1). findFunction
		/// reads them back and hands the definition to evalInnerFunctionCall through argv.
		/// </summary>
		private Dictionary<string, XmlNode> innerFunctionNodes_ = new Dictionary<string, XmlNode>();
		private Messages messages_ = new Messages();
		private MessageRenderer messageRenderer_;
		/// <summary>
		/// Result register shared by all expression evaluators: each one writes its value here, and
		/// the caller reads it right after the sub-iterator ends. For that reason a binary operator
		/// copies its left value into a local before it evaluates the right side.
		/// </summary>
		private object evalResult_;
		/// <summary>
		/// Set by error and by load failures, and cleared only by unload. Handlers check it after
		/// each child iterator, so a failure unwinds the current statement and ends dispatch.
		/// </summary>
		private bool isError_;
		private string errorMessage_;
		private string mainPrefix_ = string.Empty;
		// instance's members
		private Dictionary<string, EvalFunction> exprCollections_;
		/// <summary>
		/// Statement handlers keyed by element name. evalStatement runs any element whose name is
		/// missing here as an expression.
		/// </summary>
		private Dictionary<string, StatementFunction> statementCollections_;
		/// <summary>
		/// Invoked by process after dispatch ends; stop and unload clear it.
		/// </summary>
		private Callback endCallback_;

		/// <summary>
		/// setup runs here, so both handler maps exist before any load or play.
		/// </summary>
		public Interpreter(Environment globalEnvironment) {
			globalEnvironment_ = globalEnvironment;
			setup();
		}

		public delegate void Callback();
		public delegate void DebugPrint(string path);
		/// <summary>
		/// Output hooks behind print and printError. Replacing these statics redirects messages
		/// from every interpreter instance.
		/// </summary>
		public static DebugPrint debugPrint_g = delegate(string msg) { Debug.Log(msg); };
		public static DebugPrint debugError_g = delegate(string msg) { Debug.LogError(msg); };

		// load asset by the name (Text or Binary)
		public delegate IEnumerator LoadFile(string filename, string resourceName);
		/// <summary>
		/// Must be set before load or import, which otherwise report an error and stop. It receives
		/// the prefix and a resource name, and its last yielded value must be a TextAsset.
		/// </summary>
		public static LoadFile loadFile_g = null;

		// load local asset by the name (Text or Binary)
		public delegate IEnumerator LoadLocalFile(string filename);
		/// <summary>
		/// Used instead of loadFile_g in local develop mode. Its last yielded value must be the
		/// script source as a string, which Parser turns into the XML tree.
		/// </summary>
		public static LoadLocalFile loadLocalFile_g = null;

		/// <summary>
		/// Called by evalMessage with each resolved message text; the script waits until the
		/// returned iterator is exhausted.
		/// </summary>
		public delegate IEnumerator MessageRenderer(string path);

		public delegate object JsonDecode(string value);

		public void setMessageRenderer(MessageRenderer messageRenderer) {
			messageRenderer_ = messageRenderer;
		}

		// Main methods
		private void setup() {

			// Guard so the maps are built only once per instance.
			if (exprCollections_ != null) {
				return;
			}

			// "identifire" and "string" share getString, so both evaluate to the element's inner
			// text.
			exprCollections_ = new Dictionary<string, EvalFunction>{
					{"logand", evalLogand},
					{"logor", evalLogor},
					{"eq", evalEq},
					{"ne", evalNe},
					{"ge", evalGe},
					{"le", evalLe},
					{"gl", evalGl},
					{"ll", evalLl},
					{"add", evalAdd},
					{"sub", evalSub},
					{"mul", evalMul},
					{"div", evalDiv},
					{"mod", evalMod},
					{"join", evalJoin},
					{"neg", evalNeg},
					{"call", evalFunctionCall},
					{"message", evalMessage},
					{"number", getNumber},
					{"float", getFloat},
					{"integer", getInteger},
					{"identifire", getString},
					{"var", getVariable},
					{"id", getLabelNode},
					{"string", getString},
					{"boolean", getBoolean}
				};

			// label and function elements do nothing at run time, because collectLabel and
			// collectFunction register them when a script or import is loaded.
			statementCollections_ = new Dictionary<string, StatementFunction>{
					{"assign", evalAssign},
					{"if", evalIf},
					{"else", evalElse},
					{"goto", evalGoto},
					{"gosub", evalGosub},
					{"exitsub", evalExitSub},
					{"import", evalImport},
					{"label", evalNop},
					{"function", evalNop},
					{"return", evalReturn}
				};

		}

		/// <summary>
		/// Registers every descendant label element with a non-empty id in the top state's label
		/// table, mapping the id to the element itself so goto and gosub can jump to it. A repeated
		/// id reports an error and stops collecting, and labels registered before it stay.
		/// </summary>
		private bool collectLabel(XmlElement root) {

			XmlNodeList label_tags = root.GetElementsByTagName(labelTagName_g);
			Variables labels = stateStack_.peek().Env.Label;
			for (int i = 0; i < label_tags.Count; i++) {
				XmlElement l = (XmlElement)label_tags[i];
				string label = l.GetAttribute(idAttributeName_g);
				if (label != string.Empty) {
					if (labels.isExist(label)) {
						error("label is exist:" + label);
						return false;
					}
					labels[label] = label_tags[i];
				}
			}

			return true;
		}

		/// <summary>
		/// For each function element below root, stores the element in innerFunctionNodes_ and
		/// binds "#" + id to evalInnerFunctionCall in the top state's function table. A null result
		/// from bind is reported as an existing function.
		/// </summary>
		private bool collectFunction(XmlElement root) {

			XmlNodeList func_tags = root.GetElementsByTagName(functionTagName_g);
			Functions funcs = stateStack_.peek().Env.Funcstion;
			for (int i = 0; i < func_tags.Count; i++) {
				XmlElement e = (XmlElement)func_tags[i];
				string id = e.GetAttribute(idAttributeName_g);
				innerFunctionNodes_.Add(Functions.createKey(id, true, 1), e);
				if (funcs.bind<IEnumerator, ArrayList>("#" + id, evalInnerFunctionCall) == null) {
					error("function is exist:" + id);
					return false;
				}
			}

			return true;
		}

		// Process after load script
		private bool resetState(XmlElement root) {

			// The first state starts at the script element's first child at depth 0, with a new
			// Environment built from the global one.
			StateStack.State state = new StateStack.State(root.FirstChild, new Environment(globalEnvironment_), 0);
			stateStack_ = new StateStack(state);
			// The string table is attached to the top environment so that evalMessage can resolve
			// ids through state.Env.
			stateStack_.peek().Env.Message = messages_;

			// pre process
			if (!collectLabel(root)) {
				return false;
			}

			// Both tables must be filled before play, because goto, gosub and calls find their
			// targets only through them, including targets that appear later in the file.
			if (!collectFunction(root)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Loads another script by prefix while the script runs, driven by the import statement.
		/// The imported root's first child is deep-copied into syntaxTree_ and appended to the main
		/// root. Its labels and functions are then registered in the current top environment, so
		/// goto, gosub and calls can reach them.
		/// </summary>
		private IEnumerator import(string prefix) {
			if (importCollection_.ContainsKey(prefix)) {
				yield break;
			}

			if (loadFile_g == null) {
				error("file loader ivalid: ");
				yield break;
			}

			XmlDocument importDoc = null;
			Configs config = ServiceLocator<Configs>.Instance;
			if (!config.IsLocalDevelopMode) {
				IEnumerator fileLoad, messageLoad;

				// One specific prefix is loaded under an alternate name and switched back below,
				// so importCollection_ records it under the name the script asked for.
				if (prefix == "stq0_000000_00") {
					prefix = "stq0_000000_99";
				}

				// Both loaders are only created here; nothing runs until MoveNext is called below.
				fileLoad = loadFile_g(prefix, prefix);
				if (isError_) {
					yield break;
				}

				messageLoad = loadFile_g(prefix, prefix + messageFileSuffixName_g);

				if (isError_) {
					yield break;
				}

				if (prefix == "stq0_000000_99") {
					prefix = "stq0_000000_00";
				}

				// || short-circuits, so the message loader starts advancing only after the script
				// loader has finished. The two run one after the other, one step per frame.
				while (fileLoad.MoveNext() || messageLoad.MoveNext()) {
					yield return null;
				}

				if (isError_) {
					yield break;
				}

				// Current holds each loader's last yielded value, which must be the loaded
				// TextAsset; anything else becomes null here and fails below.
				var message = messageLoad.Current as TextAsset;
				var script = fileLoad.Current as TextAsset;

				if (script == null || message == null) {
					isError_ = true;
					error("file load faild: " + prefix);
					yield break;
				}

				try {
					var newDoc = new XmlDocument();
					// With no resolver, external DTDs and entities referenced by the script are
					// not fetched.
					newDoc.XmlResolver = null;
					newDoc.LoadXml(getTextWithoutBOM(script));
					importDoc = newDoc;
				} catch {
					isError_ = true;
					error("file Paese faild: " + prefix);
				}

				if (isError_) {
					yield break;
				}

				JsonDecode decode = (value) => MiniJSON.JsonDecode(value);
				// The JSON string table is decoded on a thread pool task and polled once per
				// frame, so frames keep running while it decodes.
				System.Threading.Tasks.Task<object> resultAsync = System.Threading.Tasks.Task.Run(() => decode(getTextWithoutBOM(message)));
				while (resultAsync.IsCompleted == false) {
					yield return null;
				}

				Hashtable json = (Hashtable)resultAsync.Result;
				// Imported tables are added with bind, while load puts the main script's table in
				// with messages_.load.
				messages_.bind(json);
			} else {
				IEnumerator loader;

				if (prefix == "stq0_000000_00") {
					prefix = "stq0_000000_99";
				}

				loader = loadLocalFile_g(prefix);
				while (loader.MoveNext()) {
					yield return null;
				}

				if (isError_) {
					yield break;
				}

				if (prefix == "stq0_000000_99") {
					prefix = "stq0_000000_00";
				}

				var asset = loader.Current as string;
				if (asset == null) {
					isError_ = true;
					error("file load faild: " + prefix);
					yield break;
				}

				var baseParser = new Parser();
				// A newline is appended so that the last source line ends with a line break when
				// Parser reads it.
				TextReader textReader = new StringReader(asset + '\n');
				if (!baseParser.process(prefix, textReader, messages_)) {
					error(baseParser.ErrorMessage);
					yield break;
				}
				importDoc = baseParser.XmlDoc;
			}

			// An imported file with an empty root adds nothing and is not recorded in
			// importCollection_, so a later import of the same prefix loads it again.
			XmlElement importRoot = importDoc.DocumentElement;
			if (!importRoot.HasChildNodes) {
				yield break;
			}

			XmlElement baseRoot = syntaxTree_.DocumentElement;

			// ImportNode copies the node into syntaxTree_'s document, which AppendChild requires,
			// since the node came from a different XmlDocument.
			XmlNode node = syntaxTree_.ImportNode(importRoot.FirstChild, true);
			baseRoot.AppendChild(node);

			collectLabel((XmlElement)node);
			collectFunction((XmlElement)node);
			importCollection_.Add(prefix, node);

			yield break;
		}

		/// <summary>
		/// StreamReader with byte order mark detection picks the encoding from the BOM and leaves
		/// the BOM out of the text; without a BOM it reads UTF-8.
		/// </summary>
		public static string getTextWithoutBOM(TextAsset textAsset) {
			MemoryStream stream = new MemoryStream(textAsset.bytes);
			StreamReader reader = new StreamReader(stream, true);
			string xmlStr = reader.ReadToEnd();
			reader.Close();
			stream.Close();
			return xmlStr;
		}

		/// <summary>
		/// Loads a main script and its string table, replacing whatever was loaded before.
		/// Afterwards syntaxTree_ holds the tree, and if the root has a child, a fresh state stack
		/// points at that child's first statement. Failures set IsError.
		/// </summary>
		public IEnumerator load(string prefix) {
			// unload also calls stop, so calling load during a run ends that run first.
			unload();
			mainPrefix_ = prefix;

			if (loadFile_g == null) {
				error("file loader ivalid: ");
				yield break;
			}

			Configs config = ServiceLocator<Configs>.Instance;
			if (!config.IsLocalDevelopMode) {
				IEnumerator fileLoad, messageLoad;
				fileLoad = loadFile_g(prefix, prefix);
				if (isError_) {
					yield break;
				}

				messageLoad = loadFile_g(prefix, prefix + messageFileSuffixName_g);
				if (isError_) {
					yield break;
				}

				// Same one-after-the-other drive of the two loaders as in import.
				while (fileLoad.MoveNext() || messageLoad.MoveNext()) {
					yield return null;
				}

				if (isError_) {
					yield break;
				}

				var message = messageLoad.Current as TextAsset;
				var script = fileLoad.Current as TextAsset;

				if (script == null || message == null) {
					isError_ = true;
					error("file load faild: " + prefix);
					yield break;
				}

				try {
					XmlDocument newDoc = new XmlDocument();
					newDoc.XmlResolver = null;
					// Whitespace-only text nodes are dropped, so ChildNodes and FirstChild see
					// only elements. getChild2Node relies on that when it picks children by
					// position.
					newDoc.PreserveWhitespace = false;
					newDoc.LoadXml(getTextWithoutBOM(script));
					syntaxTree_ = newDoc;
				} catch (XmlException xmlError) {
					isError_ = true;
					error("file parse faild: " + prefix + " : " + xmlError);
				}

				if (isError_) {
					yield break;
				}

				JsonDecode decode = (value) => MiniJSON.JsonDecode(value);
				System.Threading.Tasks.Task<object> resultAsync = System.Threading.Tasks.Task.Run(() => decode(getTextWithoutBOM(message)));
				while (resultAsync.IsCompleted == false) {
					yield return null;
				}

				Hashtable json = (Hashtable)resultAsync.Result;
				messages_.load(json);
			} else {
				IEnumerator loader;
				loader = loadLocalFile_g(prefix);
				while (loader.MoveNext()) {
					yield return null;
				}
				if (isError_) {
					yield break;
				}

				var asset = loader.Current as string;
				if (asset == null) {
					isError_ = true;
					error("file load faild: " + prefix);
					yield break;
				}

				var baseParser = new Parser();
				TextReader textReader = new StringReader(asset + '\n');
				if (!baseParser.process(prefix, textReader, messages_)) {
					error(baseParser.ErrorMessage);
					yield break;
				}

				syntaxTree_ = baseParser.XmlDoc;
			}

			XmlElement rootElem = syntaxTree_.DocumentElement;
			if (!rootElem.HasChildNodes) {
				yield break;
			}

			// set first script
			resetState((XmlElement)rootElem.FirstChild);
			// resetState was given the script element, so execution starts at its first child.
			// Recording the main prefix keeps an import of the same prefix from merging it again.
			importCollection_.Add(prefix, rootElem.FirstChild);

			yield break;
		}

		/// <summary>
		/// Stops any run and clears the tree, states, imports, messages, error state and function
		/// definitions. The message renderer and the handler maps are kept.
		/// </summary>
		public void unload() {
			stop();
			syntaxTree_ = null;
			stateStack_ = null;
			importCollection_.Clear();
			messages_.clear();
			evalResult_ = null;
			isError_ = false;
			errorMessage_ = string.Empty;
			mainPrefix_ = string.Empty;
			innerFunctionNodes_.Clear();
		}

		/// <summary>
		/// Starts the loaded script on a new GameObject named "Script." plus the main prefix.
		/// Returns false without starting when no tree is loaded.
		/// </summary>
		public bool play(Callback callback) {
			if (syntaxTree_ == null) {
				return false;
			}

			endCallback_ = callback;

			worker_ = new GameObject("Script." + mainPrefix_).AddComponent<OneTimeCoroutineCaller>();
			worker_.call(process);

			return true;
		}

		public void stop() {

			endCallback_ = null;

			if (null == worker_) {
				return;
			}

			// endCallback_ was cleared above, so process cannot report completion once the worker
			// is torn down.
			UnityEngine.Object.Destroy(worker_.gameObject);
			worker_ = null;
		}

		// Utility methods
		public void print(string message) {
			debugPrint_g(message);
		}

		public void printError(string message) {
			debugError_g(message);
		}

		/// <summary>
		/// Lets callers check after a run or load whether any error was reported.
		/// </summary>
		public bool IsError { get { return isError_; } }

		/// <summary>
		/// Builds the message with the line and prefix attributes of the top state's current node,
		/// sets the sticky error flag and logs it. In debug mode it also calls the fader with zero
		/// arguments and pauses the editor with Debug.Break.
		/// </summary>
		private void error(string msg) {
			string line = string.Empty, prefix = string.Empty;

			if (stateStack_ != null) {
				StateStack.State state = stateStack_.peek();
				XmlElement currentElem = (XmlElement)state.Pc;
				line = currentElem.GetAttribute(lineAttributeName_g);
				prefix = currentElem.GetAttribute(prefixAttributeName_g);
				errorMessage_ = "error: " + msg + " file = " + prefix + " line = " + line;
			} else {
				errorMessage_ = "error: " + msg;
			}
			isError_ = true;
			printError(errorMessage_);

			if (ServiceLocator<Configs>.Instance.IsDebugMode) {
				ServiceLocator<Fader>.Instance.play(0.0f, 0.0f);
				Debug.Break();
			}
		}

		// Implementation
		private IEnumerator dispatch() {

			// Statements run since the last forced wait; reset each time the limit trips.
			int oneFrameProcessingCount = 0;
			XmlNode currentNode = null;
			do {
				StateStack.State state = stateStack_.peek();
				currentNode = state.Pc;
				if (currentNode == null) {
					break;
				}

				IEnumerator yieldInstruction = null;

				// interpret only creates the iterator here; the statement itself runs in the
				// MoveNext loop below.
				yieldInstruction = interpret(currentNode);

				// The depth is read before the statement runs, so a return or exitsub that pops
				// the stack can be detected below.
				state = stateStack_.peek();
				int depth = state.Depth;

				if (yieldInstruction != null) {
					while (yieldInstruction.MoveNext()) {
						yield return null;
					}
				}

				// A lower top depth means the statement popped this dispatch's own state, so this
				// level ends and control returns to the gosub or call that started it. Example:
				// gosub pushes depth 1, exitsub pops back to 0, and since 1 > 0 the nested
				// dispatch ends.
				if (depth > stateStack_.peek().Depth) {
					yield break;
				}

				// Every statement counts, whether it yielded or not.
				if (++oneFrameProcessingCount > oneFrameProcessingLimit_g) {
					oneFrameProcessingCount = 0;
					yield return new WaitForFixedUpdate();
				}

				if (isError_) {
					yield break;
				}
			} while (stateStack_.peek().next() != null);
			yield break;
		}

		/// <summary>
		/// Exposes the top state so outside code can read the current node, environment and depth.
		/// </summary>
		public StateStack.State CurrentState {
			get {
				return stateStack_.peek();
			}
		}

		/// <summary>
		/// Runs the script to its end and then invokes the end callback before stop. stop nulls
		/// endCallback_, so this order is required.
		/// </summary>
		private IEnumerator process() {
			IEnumerator e = dispatch();
			while (e.MoveNext()) {
				yield return null;
			}

			endCallback_();
			stop();
			yield break;
		}

		/// <summary>
		/// Wraps evalStatement so that dispatch gets one iterator for each node.
		/// </summary>
		private IEnumerator interpret(XmlNode elem) {
			try {
				IEnumerator e = evalStatement(elem);
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}
		}

		/// <summary>
		/// Returns the child count and hands out the first two children, with missing ones coming
		/// back null. Handlers compare the count with 2 (or 1 for neg) to reject incomplete nodes.
		/// </summary>
		private int getChild2Node(XmlNode node, out XmlNode lhs, out XmlNode rhs) {
			lhs = rhs = null;

			if (node.ChildNodes.Count >= 2) {
				lhs = node.ChildNodes[0];
				rhs = node.ChildNodes[1];
			} else if (node.ChildNodes.Count == 1) {
				lhs = node.ChildNodes[0];
				rhs = null;
			}

			return node.ChildNodes.Count;
		}

		private delegate IEnumerator StatementFunction(XmlNode node);

		/// <summary>
		/// Yields once, so stepping onto a label or function element costs one frame.
		/// </summary>
		private IEnumerator evalNop(XmlNode node) {
			yield return null;
		}

		// operation node handler methods
		private IEnumerator evalStatement(XmlNode node) {
			// Elements without a statement handler are evaluated as expressions that need no
			// result; this is how a bare function call runs as a statement.
			if (!statementCollections_.ContainsKey(node.LocalName)) {
				try {
					IEnumerator e = evalExpr(node, false);
					while (e.MoveNext()) {
						yield return null;
					}
				} finally {
				}
				if (isError_) {
					yield break;
				}
			} else {
				StatementFunction func = statementCollections_[node.LocalName];
				try {
					IEnumerator e = func(node);
					while (e.MoveNext()) {
						yield return null;
					}
				} finally {
				}
				if (isError_) {
					yield break;
				}
			}
		}

		private void setVariable(string name, object value) {
			StateStack.State state = stateStack_.peek();
			state.Env.setVariable(name, value);
		}
		/// <summary>
		/// Evaluates the first child and stores the result in the variable named by the element's
		/// id attribute, through the top environment. Null results are refused, which matches
		/// getVariable treating null as a missing variable.
		/// </summary>
		private IEnumerator evalAssign(XmlNode node) {
			XmlNode lhs, rhs;
			getChild2Node(node, out lhs, out rhs);

			try {
				IEnumerator e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}

			if (evalResult_ == null) {
				error("null can not be assigned!!");
				yield break;
			}

			setVariable(((XmlElement)node).GetAttribute(idAttributeName_g), evalResult_);
		}

		private IEnumerator evalImport(XmlNode node) {
			try {
				IEnumerator e = import(((XmlElement)node).GetAttribute(idAttributeName_g));
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}

			yield break;
		}

		/// <summary>
		/// Needs a condition child and a statement child. The condition's value goes into the
		/// state's CompareFlag for a following else to read, and a non-bool condition skips both
		/// the statement and the flag update. Example: with x = 2, if (x eq 1) sets CompareFlag
		/// false, so the next else runs.
		/// </summary>
		private IEnumerator evalIf(XmlNode node) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				yield break;
			}

			try {
				IEnumerator e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}

			if (evalResult_.GetType() != typeof(bool)) {
				yield break;
			}

			StateStack.State state = stateStack_.peek();
			state.CompareFlag = (bool)evalResult_;

			if (state.CompareFlag) {
				try {
					IEnumerator e = evalStatement(rhs);
					while (e.MoveNext()) {
						yield return null;
					}
				} finally {
				}
				if (isError_) {
					yield break;
				}
			}
		}

		/// <summary>
		/// Runs its only child when the latest if in the same state left CompareFlag false.
		/// </summary>
		private IEnumerator evalElse(XmlNode node) {
			XmlNode lhs, rhs;
			getChild2Node(node, out lhs, out rhs);

			StateStack.State state = stateStack_.peek();
			if (!state.CompareFlag) {
				try {
					IEnumerator e = evalStatement(lhs);
					while (e.MoveNext()) {
						yield return null;
					}
				} finally {
				}
				if (isError_) {
					yield break;
				}
			}
		}

		/// <summary>
		/// Asks the top environment for a label table containing name and reads the node from it;
		/// null means no table was returned.
		/// </summary>
		private XmlNode findLabel(string name) {
			StateStack.State state = stateStack_.peek();
			Variables labels = state.Env.getLabels(name);

			if (labels != null) {
				return (XmlNode)labels[name];
			}

			return null;
		}

		/// <summary>
		/// The operand is normally an id element, which getLabelNode resolves to the label's
		/// XmlNode. jump hands that node to the top state, and dispatch carries on from there.
		/// </summary>
		private IEnumerator evalGoto(XmlNode node) {
			XmlNode lhs = null, rhs = null;
			getChild2Node(node, out lhs, out rhs);

			try {
				IEnumerator e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}

			// return value is label's xmlnode
			stateStack_.peek().jump(evalResult_);

		}

		/// <summary>
		/// Pushes a state at the label node that shares the current environment, then runs a nested
		/// dispatch until exitsub pops it. The outer dispatch then finds its own depth unchanged
		/// and continues after the gosub.
		/// </summary>
		private IEnumerator evalGosub(XmlNode node) {
			XmlNode lhs = null, rhs = null;
			getChild2Node(node, out lhs, out rhs);

			try {
				IEnumerator e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}

			// return value is label's xmlnode
			XmlNode nextNode = evalResult_ as XmlNode;
			stateStack_.push(nextNode, stateStack_.peek().Env);

			try {
				IEnumerator e = dispatch();
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}
		}

		/// <summary>
		/// Popping the top state is what makes the nested dispatch started by gosub end at its
		/// depth check.
		/// </summary>
		private IEnumerator evalExitSub(XmlNode node) {
			stateStack_.pop();
			yield break;
		}

		/// <summary>
		/// Evaluates the operand into evalResult_, where processFunction takes it as the call's
		/// value, then pops the state so the function body's dispatch ends. With no operand,
		/// evalResult_ keeps whatever it held before.
		/// </summary>
		private IEnumerator evalReturn(XmlNode node) {
			XmlNode lhs = null, rhs = null;
			getChild2Node(node, out lhs, out rhs);

			try {
				IEnumerator e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}

			stateStack_.pop();
			yield break;
		}

		private delegate IEnumerator EvalFunction(XmlNode node, bool needReturnValue);

		/// <summary>
		/// A null node or a node that is not an expression element leaves evalResult_ untouched, so
		/// a caller reading it afterwards sees the previous value.
		/// </summary>
		private IEnumerator evalExpr(XmlNode node, bool needRreturnValue) {
			if (node == null) {
				yield break;
			}

			if (!isExpr(node)) {
				yield break;
			}

			EvalFunction func = exprCollections_[node.LocalName];
			try {
				IEnumerator e = func(node, needRreturnValue);
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}

		}

		private bool isExpr(XmlNode node) {

			if (node == null) {
				return false;
			}

			return exprCollections_.ContainsKey(node.LocalName);
		}

		// functions call
		private IEnumerator evalFunctionCall(XmlNode node, bool needRreturnValue) {
			// Evaluates the argument list in the first child, then resolves and runs the function
			// named by the id attribute. evalArgList's last yield is the list, so only null yields
			// are passed up. After the loop, Current holds that list, or null when there is no
			// argument list, which findFunction counts as zero arguments.
			IEnumerator e = null;

			e = evalArgList(node.FirstChild, true);

			while (e.MoveNext()) {
				if (e.Current == null) {
					yield return null;
				}
			}

			ArrayList args = e.Current as ArrayList;

			try {
				e = processFunction(node, ((XmlElement)node).GetAttribute(idAttributeName_g), args, needRreturnValue);
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
			}
			if (isError_) {
				yield break;
			}
		}

		/// <summary>
		/// Evaluates each child in order and collects each value from evalResult_. The list is
		/// yielded last so that the caller can take it from Current.
		/// </summary>
		private IEnumerator evalArgList(XmlNode node, bool needRreturnValue) {
			if (node == null) {
				yield break;
			}

			ArrayList args = new ArrayList();
			foreach (XmlNode child in node.ChildNodes) {
				try {
					IEnumerator e = evalExpr(child, true);
					while (e.MoveNext()) {
						yield return null;
					}
				} finally {
				}
				if (isError_) {
					yield break;
				}
				args.Add(evalResult_);
			}

			yield return args;
		}

		/// <summary>
		/// Binds each child's text as a variable name to the argument at the same index, in the top
		/// environment's variable table.
		/// </summary>
		private IEnumerator evalIdentifirelist(XmlNode node, ArrayList argv) {
			if (node == null) {
				yield break;
			}

			Variables v = stateStack_.peek().Env.Variable;
			int index = 0;
			foreach (XmlNode child in node.ChildNodes) {
				v[child.InnerText] = argv[index++];
			}
		}

		/// <summary>
		/// Runs a script-defined function. findFunction builds argv as the list itself at index 0,
		/// the definition element at 1 and the real arguments from index 2. The definition's first
		/// child lists the parameters and its second is the body. Example: f(5, 6) gives argv
		/// [argv, def, 5, 6] and argc 4 - 2 = 2, which must equal the parameter count.
		/// </summary>
		private IEnumerator evalInnerFunctionCall(ArrayList argv) {
			/* 関数を定義している位置のノードを取得して、関数の仮引数を初期化した環境で
			   実行して、戻り値を取得する */

			XmlNode lhs, rhs;
			getChild2Node((XmlNode)argv[1], out lhs, out rhs);

			if (rhs == null) {
				yield break;
			}

			StateStack.State currentState = stateStack_.peek();
			// The body gets a new state at its first statement, sharing the caller's environment
			// object. The parameters are then set through setVariable on this new top state.
			StateStack.State state = stateStack_.push(rhs.FirstChild, currentState.Env);
			int depath = state.Depth;
			int idCount = lhs.ChildNodes.Count;
			int argc = argv.Count - 2;
			if (idCount != argc) {
				error("error: different number of arguments call(" + argc.ToString()
					+ ") def( " + idCount.ToString() + " )");
				yield break;
			}

			lhs = lhs.FirstChild;
			for (int i = 0; i < idCount; ++i) {
				setVariable(lhs.InnerText, argv[i + 2]);
				lhs = lhs.NextSibling;
			}

			try {
				IEnumerator e = dispatch();
				while (e.MoveNext()) {
					yield return null;
				}
			} finally {
				// If return already popped the body's state, the top depth differs and nothing is
				// popped again; otherwise the body ran to its end and its state is removed here.
				if (depath == stateStack_.peek().Depth) {
					stateStack_.pop();
				}
			}
			if (isError_) {
				yield break;
			}
		}

		/* 関数あるか調べる
		   ① 指定したプレフィックス付きの名前で検索
		   ② プレフィックスを除いて検索
		   ③ 関数呼び出し以降で使われているプレフィックスを付けて検索 */
		private Functions.Proxy findFunction(XmlNode node, string name, ref bool needRreturnValue, ref ArrayList argv) {
			// Both the return flag and argc are part of the lookup key, so a call used as an
			// expression and the same call used as a statement first look for different entries.
			int argc = (argv != null) ? argv.Count : 0;
			Functions.Proxy function = null;
			StateStack.State state = stateStack_.peek();
			function = state.Env.getFuncsiton(name, needRreturnValue, argc);
			if (function != null) {
				return function;
			}

			/* 主に不要な値を返す関数resultリターン命令等を、戻り値を使わない関数として使うために検索する。
			   そのため戻り値指定を確認する必要がある。 */
			bool findRreturnValue = needRreturnValue ? false : true;
			function = state.Env.getFuncsiton(name, findRreturnValue, argc);
			if (function != null) {
				return function;
			}

			if (argv == null) {
				argv = new ArrayList();
			}

			// 引数が設定されていないため、入る前にnullチェックしている
			string key;
			// Script functions are bound with the return flag set and one argument, matching
			// Functions.createKey(id, true, 1) in collectFunction. This stage therefore searches
			// with those values, whatever the call site used.
			needRreturnValue = true;
			argc = 1;

			key = "#" + name;
			function = state.Env.getFuncsiton(key, needRreturnValue, argc);
			if (function != null) {
				XmlNode definitionNode = innerFunctionNodes_[Functions.createKey(name, needRreturnValue, argc)];
				// Inserting the list into itself, and the definition node at index 1, shifts the
				// real arguments to index 2, which is the layout evalInnerFunctionCall expects.
				argv.Insert(0, argv);
				argv.Insert(1, definitionNode);
				return function;
			}

			// Tries the name qualified with the calling node's prefix attribute, as "prefix:name".
			string scene_name = ((XmlElement)node).GetAttribute(prefixAttributeName_g) + ":" + name;
			key = "#" + scene_name;
			function = state.Env.getFuncsiton(key, needRreturnValue, argc);
			if (function != null) {
				XmlNode definitionNode = innerFunctionNodes_[Functions.createKey(scene_name, needRreturnValue, argc)];
				argv.Insert(0, argv);
				argv.Insert(1, definitionNode);
			}

			if (function == null) {
				// Last fallback: one specific prefix inside the name is replaced by an alternate,
				// mirroring the file name swap in import.
				string no_prefix_name = name.Replace("stq0_000000_00:", "stq0_000000_99:");
				key = "#" + no_prefix_name;
				function = state.Env.getFuncsiton(key, needRreturnValue, argc);
				if (function != null) {
					XmlNode definitionNode = innerFunctionNodes_[Functions.createKey(no_prefix_name, needRreturnValue, argc)];
					argv.Insert(0, argv);
					argv.Insert(1, definitionNode);
					return function;
				}
			}

			return function;
		}

		/// <summary>
		/// Resolves the function and calls it. A result that is an IEnumerator is run one frame per
		/// step, and its last non-null yielded value becomes evalResult_; any other result is
		/// stored directly. Script functions yield only nulls, so their value is whatever
		/// evalReturn left in evalResult_.
		/// </summary>
		private IEnumerator processFunction(XmlNode node, string name, ArrayList argv, bool needRreturnValue) {
			int argc = (argv != null) ? argv.Count : 0;
			int orgArgc = argc;
			bool orgNeedRreturnValue = needRreturnValue;
			Functions.Proxy function = findFunction(node, name, ref needRreturnValue, ref argv);

			if (function == null && function == null) {
				// 関数が見つからない場合の報告メッセージ
				string result = orgNeedRreturnValue ? "Result " : "void ";
				string arg = string.Empty;
				for (int i = 0; i < orgArgc; i++) {
					arg += " " + (i + 1).ToString();
				}

				// The report shows the call as written, because orgArgc and orgNeedRreturnValue
				// were captured before findFunction could change argv and the flag. Example: a
				// two-argument call that needs a value logs "function not found: Result name( 1 2
				// )".
				error("function not found: " + result + name + "(" + arg + " )");
				yield break;
			}

			var res = function.call(argv);
			var routine = res as IEnumerator;
			if (routine != null) {
				try {
					while (routine.MoveNext()) {
						yield return null;
					}
				} finally {
				}
				if (isError_) {
					yield break;
				}
				if (routine.Current != null) {
					evalResult_ = routine.Current;
				}
			} else {
				evalResult_ = res;
			}
		}

		/// <summary>
		/// Resolves the message through the environment using the element's id and leaves the text
		/// in evalResult_. When a renderer is set, it then waits for the renderer to finish with
		/// that text.
		/// </summary>
		private IEnumerator evalMessage(XmlNode node, bool needRreturnValue) {
			StateStack.State state = stateStack_.peek();
			string key = ((XmlElement)node).GetAttribute(idAttributeName_g);
			evalResult_ = state.Env.getMessages(key, state);
			if (evalResult_ == null) {
				error("message not found:" + key + "()");
				yield break;
			}

			if (messageRenderer_ != null) {
				try {
					var e = messageRenderer_(evalResult_ as string);
					while (e.MoveNext()) {
						yield return null;
					}
				} finally {
				}
				if (isError_) {
					yield break;
				}
			}
			yield break;
		}

		// expression parser
		private IEnumerator evalLogand(XmlNode node, bool needRreturnValue) {
			// Both operands are evaluated before they are combined, with no short-circuit, so a
			// call on the right runs even when the left is false. Each side is converted with
			// Cast.auto_cast<bool>.
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			evalResult_ = Cast.auto_cast<bool>(lRes) && Cast.auto_cast<bool>(rRes);
		}

		/// <summary>
		/// Like logand, this evaluates both operands before combining them with ||.
		/// </summary>
		private IEnumerator evalLogor(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			evalResult_ = Cast.auto_cast<bool>(lRes) || Cast.auto_cast<bool>(rRes);
		}

		/// <summary>
		/// When either side is a string, both are compared as strings. Otherwise both are converted
		/// to double and count as equal within epsilon_g.
		/// </summary>
		private IEnumerator evalEq(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			if (lRes.GetType() == typeof(string) || rRes.GetType() == typeof(string)) {
				evalResult_ = Cast.auto_cast<string>(lRes) == Cast.auto_cast<string>(rRes);
				yield break;
			}

			evalResult_ = epsilon_g >= Math.Abs(Cast.auto_cast<double>(lRes) - Cast.auto_cast<double>(rRes));
		}

		/// <summary>
		/// The negation of eq: string inequality, or a numeric gap larger than epsilon_g.
		/// </summary>
		private IEnumerator evalNe(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			if (lRes.GetType() == typeof(string) || rRes.GetType() == typeof(string)) {
				evalResult_ = Cast.auto_cast<string>(lRes) != Cast.auto_cast<string>(rRes);
				yield break;
			}

			evalResult_ = epsilon_g < Math.Abs(Cast.auto_cast<double>(lRes) - Cast.auto_cast<double>(rRes));
		}

		/// <summary>
		/// With a string on either side, the comparison uses lengths, not text: "abc" ge "zz" is
		/// true because 3 &gt;= 2. Otherwise both sides compare as doubles.
		/// </summary>
		private IEnumerator evalGe(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			if (lRes.GetType() == typeof(string) || rRes.GetType() == typeof(string)) {
				evalResult_ = Cast.auto_cast<string>(lRes).Length >= Cast.auto_cast<string>(rRes).Length;
				yield break;
			}
			evalResult_ = Cast.auto_cast<double>(lRes) >= Cast.auto_cast<double>(rRes);
		}

		/// <summary>
		/// Same length rule as ge: "a" le "zz" is true because 1 &lt;= 2.
		/// </summary>
		private IEnumerator evalLe(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			if (lRes.GetType() == typeof(string) || rRes.GetType() == typeof(string)) {
				evalResult_ = Cast.auto_cast<string>(lRes).Length <= Cast.auto_cast<string>(rRes).Length;
				yield break;
			}

			evalResult_ = Cast.auto_cast<double>(lRes) <= Cast.auto_cast<double>(rRes);
		}

		/// <summary>
		/// Greater-than. Strings compare by length, and numbers go through
		/// Cast.numeric_cast&lt;double&gt; rather than auto_cast.
		/// </summary>
		private IEnumerator evalGl(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			if (lRes.GetType() == typeof(string) || rRes.GetType() == typeof(string)) {
				evalResult_ = Cast.auto_cast<string>(lRes).Length > Cast.auto_cast<string>(rRes).Length;
				yield break;
			}

			evalResult_ = Cast.numeric_cast<double>(lRes) > Cast.numeric_cast<double>(rRes);
		}

		/// <summary>
		/// Less-than, with the same string-length and numeric_cast rules as gl.
		/// </summary>
		private IEnumerator evalLl(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			e = evalExpr(lhs, true);
			while (e.MoveNext()) {
				yield return null;
			}

			object lRes = evalResult_;

			e = evalExpr(rhs, true);
			while (e.MoveNext()) {
				yield return null;
			}

			object rRes = evalResult_;

			if (lRes.GetType() == typeof(string) || rRes.GetType() == typeof(string)) {
				evalResult_ = Cast.auto_cast<string>(lRes).Length < Cast.auto_cast<string>(rRes).Length;
				yield break;
			}

			evalResult_ = Cast.numeric_cast<double>(lRes) < Cast.numeric_cast<double>(rRes);
		}

		/// <summary>
		/// Converts both operands with Cast.auto_cast&lt;string&gt; and concatenates them, so "ab"
		/// join "cd" gives "abcd".
		/// </summary>
		private IEnumerator evalJoin(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			evalResult_ = Cast.auto_cast<string>(lRes) + Cast.auto_cast<string>(rRes);
		}

		/// <summary>
		/// The arithmetic is delegated to Calc.operation with the matching OperationType; sub, mul,
		/// div and mod follow the same pattern.
		/// </summary>
		private IEnumerator evalAdd(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			e = evalExpr(lhs, true);
			while (e.MoveNext()) {
				yield return null;
			}

			object lRes = evalResult_;

			e = evalExpr(rhs, true);
			while (e.MoveNext()) {
				yield return null;
			}

			object rRes = evalResult_;

			evalResult_ = Calc.operation(Calc.OperationType.Add, lRes, rRes);
		}

		private IEnumerator evalSub(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			evalResult_ = Calc.operation(Calc.OperationType.Sub, lRes, rRes);
		}

		private IEnumerator evalMul(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			evalResult_ = Calc.operation(Calc.OperationType.Mul, lRes, rRes);
		}

		private IEnumerator evalDiv(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			e = evalExpr(lhs, true);
			while (e.MoveNext()) {
				yield return null;
			}

			object lRes = evalResult_;

			e = evalExpr(rhs, true);
			while (e.MoveNext()) {
				yield return null;
			}

			object rRes = evalResult_;

			evalResult_ = Calc.operation(Calc.OperationType.Div, lRes, rRes);
		}

		private IEnumerator evalMod(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 2) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			object rRes;
			try {
				e = evalExpr(rhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				rRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			evalResult_ = Calc.operation(Calc.OperationType.Mod, lRes, rRes);
		}

		/// <summary>
		/// Needs only one child, and the operand is passed to Calc.operation as both arguments for
		/// Neg.
		/// </summary>
		private IEnumerator evalNeg(XmlNode node, bool needRreturnValue) {
			XmlNode lhs, rhs;
			if (getChild2Node(node, out lhs, out rhs) < 1) {
				evalResult_ = null;
				yield break;
			}

			IEnumerator e = null;

			object lRes;
			try {
				e = evalExpr(lhs, true);
				while (e.MoveNext()) {
					yield return null;
				}

				lRes = evalResult_;
			} finally {
			}
			if (isError_) {
				yield break;
			}

			evalResult_ = Calc.operation(Calc.OperationType.Neg, lRes, lRes);
		}

		// value read methods
		private IEnumerator getString(XmlNode node, bool needRreturnValue) {
			// Used for both string and identifire elements, and the value is the element's whole
			// inner text.
			evalResult_ = node.InnerText;
			yield break;
		}

		private IEnumerator getBoolean(XmlNode node, bool needRreturnValue) {
			// Parse throws on malformed text. float and double parsing use the invariant
			// culture's number format.
			evalResult_ = bool.Parse(node.InnerText);
			yield break;
		}

		private IEnumerator getInteger(XmlNode node, bool needRreturnValue) {
			// Unlike getFloat and getNumber, no culture is passed here, so the current culture
			// applies.
			evalResult_ = int.Parse(node.InnerText);
			yield break;
		}

		private IEnumerator getFloat(XmlNode node, bool needRreturnValue) {
			evalResult_ = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			yield break;
		}

		private IEnumerator getNumber(XmlNode node, bool needRreturnValue) {
			// number elements become double while float elements become float; the comparison
			// operators convert both to double.
			evalResult_ = double.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			yield break;
		}

		/// <summary>
		/// Looks the name up through the top state's environment; getVariable below treats a null
		/// result as not found.
		/// </summary>
		private object getVariable(string key) {
			StateStack.State state = stateStack_.peek();
			return state.Env.getVariable(key);
		}

		private IEnumerator getVariable(XmlNode node, bool needRreturnValue) {
			evalResult_ = getVariable(node.InnerText);
			if (evalResult_ == null) {
				error("variable not found: " + node.InnerText);
				yield break;
			}
			yield break;
		}

		/// <summary>
		/// Resolves an id element to the label's XmlNode, the value that goto and gosub jump to; an
		/// unknown label is an error.
		/// </summary>
		private IEnumerator getLabelNode(XmlNode node, bool needRreturnValue) {
			evalResult_ = findLabel(node.InnerText);
			if (evalResult_ == null) {
				error("label not found: " + node.InnerText);
				yield break;
			}
			yield break;
		}
	}
}
