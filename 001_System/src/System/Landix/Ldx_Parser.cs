/*
 * Fills %key% placeholders in text. Add stores key/value pairs in order, and Parser replaces every
 * "%key%" with its value, one pair after another. Later pairs therefore also see text that earlier
 * values inserted. For example, after Add("A", "x") and Add("B", "%A%y"), the input "%A%-%B%"
 * becomes "x-%A%y".
 */
using System;
using System.Collections.Generic;

namespace System.Landix
{
    public class Ldx_Parser
    {
        internal class itemparser
        {
            private string _key = "";
            internal string Key
            {
                get { return _key; }
            }
            private string _value = "";
            internal string Value
            {
                get { return _value; }
            }
            internal itemparser(string key, string value)
            {
                _key = key;
                _value = value;
            }
        }
        /// <summary>
        /// Pairs in insertion order. Duplicate keys are kept, but after the first one replaces the
        /// placeholder, a later duplicate finds nothing left to replace.
        /// </summary>
        private System.Collections.Generic.List<itemparser> _list = new System.Collections.Generic.List<itemparser>();
        public void Clear()
        {
            _list.Clear();
        }
        public void Add(string key, string value)
        {
            _list.Add(new itemparser(key, value));
        }
        //ipub
        public string Parser(string _str)
        {
            string _stro = _str;
            for (int i = 0; i < _list.Count; i++)
            {
                // Plain case-sensitive string replacement. A null value removes the placeholder. A
                // null input is returned as is only when the list is empty; otherwise the first
                // Replace call throws.
                _stro = _stro.Replace("%" + _list[i].Key + "%", _list[i].Value);
            }
            return _stro;
        }
    }
}
