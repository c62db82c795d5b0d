/*
 * Keeps a mutable set of one enum type's members as a BitArray, with one bit per value from
 * Enum.GetValues, in that order. Init builds the value-to-bit map that Add, Remove and Contains
 * look up. Add, Remove and Intersect change this set and return it for chaining, while & and |
 * build new sets. Equality compares bits, and the hash comes from ToString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Plugin.EvteTor
{
    public class Set<TEnum>
    {
        bool isFlagsEnum;
        BitArray members;
        Dictionary<TEnum, int> enumValues;

        public Set()
        {
            Init();
            this.members = new BitArray(this.enumValues.Count);
        }

        private Set(BitArray members)
        {
            Init();
            this.members = members;
        }

        private void Init()
        {
            // Enum types derive directly from System.Enum, so any other type argument throws here,
            // in each constructor.
            if (typeof(TEnum).BaseType != typeof(System.Enum))
                throw new ApplicationException(String.Format("Generic type parameter <{0}> is not an enum type!", typeof(TEnum).FullName));
            this.isFlagsEnum = typeof(TEnum).GetCustomAttributes(typeof(FlagsAttribute), true).Length > 0;

            int i = 0;
            enumValues = new Dictionary<TEnum, int>();
            // An enum with two names for one value yields that value twice, and Dictionary.Add
            // then throws.
            foreach (TEnum e in System.Enum.GetValues(typeof(TEnum)))
                enumValues.Add(e, i++);
        }

        public void Clear()
        {
            members.SetAll(false);
        }

        public Set<TEnum> Add(TEnum member)
        {
            // A value with no bit, such as a combination of flags, makes the lookup throw
            // KeyNotFoundException.
            members.Set(enumValues[member], true); return this;
        }
        public Set<TEnum> Add(Set<TEnum> otherSet)
        {
            // A null set leaves this set unchanged.
            if ((object)otherSet != null)
                members.Or(otherSet.members);
            return this;
        }

        public Set<TEnum> Remove(TEnum member)
        {
            members.Set(enumValues[member], false); return this;
        }
        public Set<TEnum> Remove(Set<TEnum> otherSet)
        {
            if ((object)otherSet != null)
                for (int i = 0; i < members.Count; i++)
                    if (otherSet.members[i]) members[i] = false;
            return this;
        }

        public Set<TEnum> Intersect(Set<TEnum> otherSet)
        {
            if ((object)otherSet != null)
                members.And(otherSet.members);
            return this;
        }

        public bool Contains(TEnum member)
        {
            return members[enumValues[member]];
        }

        public int Cardinality
        {
            get
            {
                int cardinality = 0;
                for (int i = 0; i < members.Count; i++)
                    if (members[i]) cardinality++;
                return cardinality;
            }
        }

        public override bool Equals(object obj)
        {
            return this == (obj as Set<TEnum>);
        }
        public override int GetHashCode()
        {
            // Built from ToString so that sets with the same bits hash alike.
            return this.ToString().GetHashCode();
        }

        public override string ToString()
        {
            // Enum.GetNames sorts like Enum.GetValues, so names[i] is the name of bit i, and the
            // output looks like [A,C].
            string[] names = System.Enum.GetNames(typeof(TEnum));
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < members.Count; i++)
                if (members[i])
                {
                    if (sb.Length > 1) sb.Append(",");
                    sb.Append(names[i]);
                }
            sb.Append("]");
            return sb.ToString();
        }
        #region operators

        public static Set<TEnum> operator &(Set<TEnum> left, Set<TEnum> right)
        {
            // Copies left into a fresh array so left is not changed, and a null right leaves the
            // copy as is, so {A,B} & null gives {A,B}.
            BitArray result = new BitArray(new bool[left.members.Count]);

            result.Or(left.members);
            if ((object)right != null) result.And(right.members);
            return new Set<TEnum>(result);
        }
        public static Set<TEnum> operator |(Set<TEnum> left, Set<TEnum> right)
        {
            BitArray result = new BitArray(new bool[left.members.Count]);

            result.Or(left.members);
            if ((object)right != null) result.Or(right.members);
            return new Set<TEnum>(result);
        }

        public static bool operator ==(Set<TEnum> left, Set<TEnum> right)
        {
            // A null right is unequal even when left is null too, and a null left with a non-null
            // right throws.
            if ((object)right != null)
            {
                for (int i = 0; i < left.members.Count; i++)
                    if (left.members[i] != right.members[i])
                        return false;
                return true;
            }
            return false;
        }

        public static bool operator !=(Set<TEnum> left, Set<TEnum> right)
        {
            return !(left == right);
        }

        #endregion
        #region IEnumerable implementation

        public IEnumerator<TEnum> GetEnumerator()
        {
            TEnum[] vals = (TEnum[])System.Enum.GetValues(typeof(TEnum));
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i])
                    yield return vals[i];
            }
        }
        #endregion
    }
}
