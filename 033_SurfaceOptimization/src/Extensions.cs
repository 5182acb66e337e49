using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;



namespace SurfaceOptimization
{
     /// <summary>
     /// Group of element indices with an index, an optional position and adjacency lists.
     /// </summary>
     public class SubObject
    {
        int _index;

        public int index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public List<int> Elements1 = new List<int>();
        public List<int> Elements2 = new List<int>();

        public List<List<int>> adjacenteElements = new List<List<int>>();

        public Point3 pos = null;

        public SubObject(int i)
        {
            index = i;
        }

        public SubObject(int i, Point3 posVector)
        {
            index = i;
            pos = posVector;
        }

        public SubObject(int i, int j, int k)
        {
            index = i;
            Elements1.Add(j);
            Elements2.Add(k);
        }
        public SubObject(int i, int no1, int j, int no2, int k)
        {
            index = i;
            setElements(no1, j, no2, k);
        }

        /// <summary>
        /// Copies both element lists and the position. The adjacency lists start empty in the copy.
        /// </summary>
        public SubObject(SubObject obj)
        {
            Elements1 = new List<int>(obj.Elements1);
            Elements2 = new List<int>(obj.Elements2);
            adjacenteElements = new List<List<int>>();
            this._index = obj._index;

            if (obj.pos != null)
                this.pos = new Point3(obj.pos);
        }

        /// <summary>
        /// Returns -1 when i is out of range instead of throwing.
        /// </summary>
        public int getElement1(int i)
        {
            if (i >= 0 && i < this.Elements1.Count)
            {
                return (this.Elements1[i]);
            }
            else
            {
                return (-1);
            }
        }

        public int getElement2(int i)
        {
            if (i >= 0 && i < this.Elements2.Count)
            {
                return (this.Elements2[i]);
            }
            else
            {
                return (-1);
            }
        }

        /// <summary>
        /// Writes val at position no, padding the list with zeros when it is too short. Example:
        /// with Count 2 and no 5, three zeros are added and val lands at index 5.
        /// </summary>
        private void setElements(ref List<int> li, int no, int val)
        {
            if (li.Count <= no)
            {
                li.AddRange(new int[no - li.Count]);
                li.Insert(no, val);
            }
            else
            {
                li[no] = val;
            }
        }

        /// <summary>
        /// Adds each value only if not already present, so repeated calls do not create duplicates.
        /// </summary>
        public void setElements(int i, int j)
        {
            if (!this.Elements1.Exists(x => x == i))
            {
                this.Elements1.Add(i);
            }

            if (!this.Elements2.Exists(x => x == j))
            {
                this.Elements2.Add(j);
            }
        }

        public void setElements(int no1, int i, int no2, int j)
        {
            setElements(ref this.Elements1, no1, i);
            setElements(ref this.Elements2, no2, j);
        }

        public void setElements(int i, int no1, int j)
        {
            if (!this.Elements1.Exists(x => x == i))
            {
                this.Elements1.Add(i);
            }

            setElements(ref this.Elements2, no1, j);
        }
    }
}

#if NET20
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declaring this attribute lets extension-method syntax compile when targeting .NET Framework
    /// 2.0, which lacks the type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class ExtensionAttribute : Attribute { }
}
#endif
