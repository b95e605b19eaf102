using System;

namespace TaldeFen.Communication.RIL {
    public partial class RILManaged {

        /// <summary>
        /// True when both arrays have the same length and equal elements in the same order.
        /// </summary>
        /// <remarks>Structs such as RILCALLINFO compare field by field through ValueType.Equals.</remarks>
        private static bool ArrayEquals<T>(T[] a, T[] b)
        {
            if (a == b) { return true; }
            if (a == null || b == null || a.Length != b.Length) { return false; }
            for (int i = 0; i < a.Length; i++)
            {
                if (!Object.Equals(a[i], b[i])) { return false; }
            }
            return true;
        }
    }
}
