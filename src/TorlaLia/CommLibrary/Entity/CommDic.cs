/*
 * Generic and string key-value lists built on List<T>, so pairs keep insertion order and a key may
 * appear more than once. CommDicEx stores CommDicItemEx pairs, and CommDicString holds
 * CommDicItem<string> pairs and can flatten them to text.
 */
using System;
using System.Collections.Generic;

namespace TorlaLia.CommLibrary.Entity
{
    /// <summary>
    /// 键值对列表
    /// </summary>
    [Serializable]
    public class CommDicEx<TKEY, TVALUE> : List<CommDicItemEx<TKEY, TVALUE>>
    {
        public void Add(TKEY key, TVALUE value)
        {
            // This resolves to List.Add with the new pair object, and nothing checks whether the
            // key is already in the list.
            this.Add(new CommDicItemEx<TKEY, TVALUE>(key, value));
        }

        /// <summary>
        /// Keys come back in list order, and a repeated key appears once per pair. An empty list
        /// gives an empty array.
        /// </summary>
        public TKEY[] GetAllKeys()
        {
            return this.ConvertAll(item => item.Key).ToArray();
        }
    }

    /// <summary>
    /// 键值对: String_0 is the key, Prop_0 the value.
    /// </summary>
    [Serializable]
    public class CommDicItem<T>
    {
        private string _key;
        private T _value;

        public CommDicItem()
        {
        }

        public CommDicItem(string key, T value)
        {
            _key = key;
            _value = value;
        }

        public string String_0 { get { return _key; } set { _key = value; } }
        public T Prop_0 { get { return _value; } set { _value = value; } }
    }

    /// <summary>
    /// 字符串键值对列表
    /// </summary>
    [Serializable]
    public class CommDicString : List<CommDicItem<string>>
    {
        /// <summary>
        /// Every pair as "key=value".
        /// </summary>
        public string[] method_2()
        {
            // Concatenation turns a null key or value into empty text, so key "a" with a null
            // value gives "a=".
            return this.ConvertAll(item => item.String_0 + "=" + item.Prop_0).ToArray();
        }
    }
}
