/*
 * Holds an ordered list of arbitrary objects: Write appends, Items returns the same list the
 * packet uses, Create(Packet) copies another packet's item references into a new list, and Dispose
 * empties it. ToString renders each item with its type name for display, and only the private list
 * is marked for data-contract serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace TelviTo.Models.NetworkModels
{
    [Serializable]
    [DataContract]
    public class Packet : IDisposable
    {
        [DataMember]
        private List<object> list { get; set; }

        public List<object> Items
        {
            get { return list; }
        }

        public Packet()
        {
            list = new List<object>();
        }

        public static Packet Create()
        {
            return new Packet();
        }

        public static Packet Create(Packet sourcePacket)
        {
            // The initializer replaces the empty list the constructor made; a null sourcePacket
            // throws when its list is read.
            return new Packet()
            {
                list = new List<object>(sourcePacket.list)
            };
        }

        public void Dispose()
        {
            // Only clears the items, so the packet can still be written to afterwards.
            list.Clear();
        }

        public void Write(object obj)
        {
            list.Add(obj);
        }

        public bool Any()
        {
            return list.Count != 0;
        }

        public int ItemCount()
        {
            return list.Count;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Pkt: {");
            foreach (var item in list)
            {
                if (item == null)
                {
                    // Null items carry no type, so they get a marker instead of a name and value.
                    sb.Append("[NULL], ");
                    continue;
                }

                var type = item.GetType();
                var typeName = type.Name;

                if (type.IsArray)
                {
                    typeName = type.GetElementType().Name + "[]";
                }

                sb.Append("[");
                sb.Append(typeName);
                sb.Append(": ");
                if (type.IsArray)
                {
                    sb.Append("[");
                    foreach (var arrayElement in item as IEnumerable)
                    {
                        sb.Append(arrayElement?.ToString() ?? "NULL");
                        sb.Append(", ");
                    }
                    // Trims the trailing ", " after the last element; an empty array ends in " [",
                    // so nothing is removed and it renders as "[]".
                    if (sb[sb.Length - 2] == ',')
                    {
                        sb.Remove(sb.Length - 2, 2);
                    }
                    sb.Append("]");
                }
                else
                {
                    sb.Append(item.ToString());
                }
                sb.Append("], ");
            }
            // Same trim for the whole packet; with no items the text ends in " {", so the result
            // is "Pkt: {}".
            if (sb[sb.Length - 2] == ',')
            {
                sb.Remove(sb.Length - 2, 2);
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
