/*
 * Holds one scripting scope of functions, variables, labels and messages, with lookups that fall
 * back through a parent chain. A scope can use its own tables, reuse the singleton Environment's
 * function and variable tables, or, as a child, share its parent's message table.
 */
using System;

namespace Script {
	public class Environment {
		private Functions functions_;
		private Variables variables_;
		private Variables labels_;
		private Messages messages_;
		private Environment parent_;

		public Environment() {
			functions_ = new Functions();
			variables_ = new Variables();
		}

		public Environment(bool isSharedVariables, bool isSharedFunctions) {
			functions_ = (isSharedFunctions) ? Singleton<Environment>.Instance.Funcstion : new Functions();
			variables_ = (isSharedVariables) ? Singleton<Environment>.Instance.Variable : new Variables();
		}

		public Environment(Environment parent) {
			functions_ = new Functions();
			variables_ = new Variables();
			// A child reads and writes its parent's message table, so clearing the child also
			// empties the parent's messages.
			messages_ = parent.Message;
			parent_ = parent;
		}

		public Environment Parent {
			get { return parent_; }
		}

		public object getVariable(string key) {
			object value = variables_[key];
			// A null value counts as missing, so the lookup continues in the parent.
			if (value != null) {
				return value;
			}
			return (parent_ != null) ? parent_.getVariable(key) : null;
		}

		private bool setVariableTraverse(string key, object value) {
			if (variables_.isExist(key)) {
				variables_[key] = value;
				return true;
			}
			return (parent_ != null) ? parent_.setVariableTraverse(key, value) : false;
		}

		/// <summary>
		/// Writes to the nearest scope that already has the key; only if none has it is the
		/// variable created in this scope.
		/// </summary>
		public void setVariable(string key, object value) {
			if (setVariableTraverse(key, value)) {
				return;
			}
			variables_[key] = value;
		}
		
		public Functions.Proxy getFuncsiton(string key, bool needRreturnValue, int argc) {
			// The name, the return-value flag and the argument count together form the lookup key,
			// so overloads are stored apart.
			return getFuncsiton(Functions.createKey(key, needRreturnValue, argc));
		}

		public Functions.Proxy getFuncsiton(string key) {
			if (functions_.isExist(key)) {
				return functions_.getProxy(key);
			}
			return (parent_ != null) ? parent_.getFuncsiton(key) : null;
		}

		public string getMessages(string key, StateStack.State state) {
			if (Message.isExist(key)) {
				return Message.getMessage(key, state);
			}
			return (parent_ != null) ? parent_.getMessages(key, state) : null;
		}

		/// <summary>
		/// Returns the whole label table of the nearest scope that has the key, or null.
		/// </summary>
		public Variables getLabels(string key) {
			if (Label.isExist(key)) {
				return Label;
			}
			return (parent_ != null) ? parent_.getLabels(key) : null;
		}

		public Functions Funcstion {
			get { return functions_; }
		}

		public Variables Variable {
			get { return variables_; }
		}

		public Variables Label {
			get {
				if (labels_ == null) {
					labels_ = new Variables();
				}
				return labels_;
			}
		}

		public Messages Message {
			get {
				if (messages_ == null) {
					messages_ = new Messages();
				}
				return messages_;
			}
			set { messages_ = value; }
		}

		/// <summary>
		/// Clears only the tables this scope holds, which may be the singleton's or the parent's
		/// when they were shared at construction.
		/// </summary>
		public void clear() {
			functions_.clear();
			variables_.clear();
			if (labels_ != null) {
				labels_.clear();
			}
			if (messages_ != null) {
				messages_.clear();
			}
		}
	}
}
