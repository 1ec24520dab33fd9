using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a generic implementation of an OPC UA node value.
    /// </summary>
    public class OpcNodeValue<T> : OpcNodeAttribute<T>, IOpcNodeValue, IComparable<OpcNodeValue<T>>, IEquatable<OpcNodeValue<T>> {
    

        /// <summary>Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified node identifier.</summary>
        public OpcNodeValue(OpcNodeId nodeId) : 
            base (nodeId, OpcAttribute.Value, default(T)) { }
        
        /// <summary>Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified node identifier and value.</summary>
        public OpcNodeValue(OpcNodeId nodeId, T value) : 
            base (nodeId, OpcAttribute.Value, value) { }
        
        /// <summary>Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified node identifier, value and source timestamp.</summary>
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp) : 
            base (nodeId, OpcAttribute.Value, value, sourceTimestamp) { }

        /// <summary>Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified node identifier, value, source timestamp and status code.</summary>
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, OpcStatus status) : 
            base (nodeId, OpcAttribute.Value, value, sourceTimestamp, status) { }
        
        /// <summary>Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified node identifier, value, source timestamp and status code.</summary>
        [CLSCompliant(false)]
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, OpcStatusCode statusCode) : 
            base (nodeId, OpcAttribute.Value, value, sourceTimestamp, statusCode) { }

        /// <summary>Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified node identifier, value, source and server timestamp.</summary>
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, DateTime serverTimestamp) : 
            base (nodeId, OpcAttribute.Value, value, sourceTimestamp, serverTimestamp) { }
        
        /// <summary>Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified node identifier, value, source and server timestamp, and status code.</summary>
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatus status) : 
            base (nodeId, OpcAttribute.Value, value, sourceTimestamp, serverTimestamp, status) { }
        
        /// <summary>Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified node identifier, value, source and server timestamp, and status code.</summary>
        [CLSCompliant(false)]
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatusCode statusCode) : 
            base (nodeId, OpcAttribute.Value, value, sourceTimestamp, serverTimestamp, statusCode) { }

        #region Internal Members

        /// <summary>
        /// Wraps a native Variant read as the Value attribute; the conversion of the content is
        /// left to the base class.
        /// </summary>
        internal OpcNodeValue(OpcNodeId nodeId, Opc.Ua.Variant content) : 
            base (nodeId, OpcAttribute.Value, content) { }

        /// <summary>
        /// Wraps a native DataValue, so value, timestamps and status are all taken from the one
        /// native object.
        /// </summary>
        internal OpcNodeValue(OpcNodeId nodeId, Opc.Ua.DataValue content) : 
            base (nodeId, OpcAttribute.Value, content) { }

        #endregion
        #region Operators

        /// <summary>Returns a value indicating whether a value is less than another value.</summary>
        [DebuggerStepThrough]
        public static bool operator <  (OpcNodeValue<T> left, OpcNodeValue<T> right) { Guard.ThrowIfNullDeep(left, nameof(left), false); return left.CompareTo(right)  < 0; }
        
        /// <summary>Returns a value indicating whether a value is less than or equal to another value.</summary>
        [DebuggerStepThrough]
        public static bool operator <= (OpcNodeValue<T> left, OpcNodeValue<T> right) { Guard.ThrowIfNullDeep(left, nameof(left), false); return left.CompareTo(right) <= 0; }
        
        /// <summary>Returns a value indicating whether two values are not equal.</summary>
        [DebuggerStepThrough]
        public static bool operator != (OpcNodeValue<T> left, OpcNodeValue<T> right) { return !(left == right); }

        /// <summary>Returns a value indicating whether two values are equal.</summary>
        [DebuggerStepThrough]
        public static bool operator == (OpcNodeValue<T> left, OpcNodeValue<T> right) { return (object)left != null ? left.Equals(right) : (object)right == null; }
        
        /// <summary>Returns a value indicating whether a value is greater than another value.</summary>
        [DebuggerStepThrough]
        public static bool operator >  (OpcNodeValue<T> left, OpcNodeValue<T> right) { return right< left; }
        
        /// <summary>Returns a value indicating whether a value is greater than or equal to another value.</summary>
        [DebuggerStepThrough]
        public static bool operator >= (OpcNodeValue<T> left, OpcNodeValue<T> right) { return right<=left; }

        /// <summary>Converts an <see cref="OpcNodeValue{T}"/> object to a <see cref="T:Opc.Ua.DataValue"/> object.</summary>
        [SuppressMessage("Critical Code Smell", "S2384:Mutable fields should not be \"public static\"", Justification = "Method argument.")]
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static explicit operator Opc.Ua.DataValue(OpcNodeValue<T> value) { return value != null ? ContainerExtensions.GetContent<Opc.Ua.DataValue>((IOpcContainer<Opc.Ua.DataValue>)value) : null; }

        #endregion
        #region Inherited Members
        
        /// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        public override Int32 CompareTo(Object other) {
            // Any object that is not an OpcNodeValue<T> arrives as null, so a value of another
            // type is compared as if against null.
            return CompareTo(other as OpcNodeValue<T>);
        }

        /// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        public override Int32 CompareTo(OpcValue other) {
            // Narrows to the most specific overload, so every CompareTo path ends in
            // CompareTo(OpcNodeValue<T>); an OpcValue of another kind arrives there as null.
            return CompareTo(other as OpcNodeValue<T>);
        }
        
        /// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        public override Int32 CompareTo(OpcValue<T> other) {
            // The same narrowing for OpcValue<T>; a plain OpcValue<T> that is not a node value is
            // compared as null.
            return CompareTo(other as OpcNodeValue<T>);
        }

        /// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        public override Int32 CompareTo(OpcNodeAttribute<T> other) {
            // A node attribute other than a value, such as one for another attribute, is not an
            // OpcNodeValue<T> and becomes null here.
            return CompareTo(other as OpcNodeValue<T>);
        }

        /// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        public virtual Int32 CompareTo(OpcNodeValue<T> other) {
            // This is the single place where ordering is decided; the operators < and <= call it,
            // and > and >= swap their operands to reuse those two. An override here changes all
            // four operators.
            return base.CompareTo(other);
        }

        
        /// <summary>Returns a value that indicates whether this instance is equal to a specified object.</summary>
        /// <param name="other">Another object to compare to.</param>
        public override Boolean Equals(Object other) {
            // Equality narrows the same way; any other type arrives as null, and
            // Equals(OpcNodeValue<T>) then gets null to compare against.
            return Equals(other as OpcNodeValue<T>);
        }
        
        /// <summary>Returns a value that indicates whether this instance is equal to a specified object.</summary>
        /// <param name="other">Another object to compare to.</param>
        public override Boolean Equals(OpcValue other) {
            // An OpcValue that is not an OpcNodeValue<T> arrives as null, so no other OpcValue
            // kind can equal a node value through this path.
            return Equals(other as OpcNodeValue<T>);
        }
        
        /// <summary>Returns a value that indicates whether this instance is equal to a specified object.</summary>
        /// <param name="other">Another object to compare to.</param>
        public override Boolean Equals(OpcValue<T> other) {
            // The same narrowing for OpcValue<T>; equality is only ever decided between two
            // OpcNodeValue<T> instances.
            return Equals(other as OpcNodeValue<T>);
        }
        
        /// <summary>Returns a value that indicates whether this instance is equal to a specified object.</summary>
        /// <param name="other">Another object to compare to.</param>
        public override Boolean Equals(OpcNodeAttribute<T> other) {
            // A node attribute of another kind arrives as null and never equals a node value here.
            return Equals(other as OpcNodeValue<T>);
        }
        
        /// <summary>Returns a value that indicates whether this instance is equal to a specified object.</summary>
        /// <param name="other">Another object to compare to.</param>
        public virtual Boolean Equals(OpcNodeValue<T> other) {
            // This is the single point of equality; == and != route here after their null checks,
            // so an override must keep matching GetHashCode.
            return base.Equals(other);
        }

        
        /// <summary>Returns the hash code for this node value.</summary>
        public override Int32 GetHashCode() {
            // It is kept alongside the Equals overrides so that equal values hash alike; it must
            // change whenever equality in the base changes.
            return base.GetHashCode();
        }

        #endregion
    }
}
