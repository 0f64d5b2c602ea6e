/*
 * Class box around a struct value, so one value can be shared by reference. The value is private
 * and set only in the constructor, so a box never changes. Implicit conversions wrap and unwrap
 * it, and equality and hashing go by the wrapped value.
 */
namespace Evdarel.Utilities {
    public class Ref<T> where T : struct {
        public Ref(T value) {
            Value = value;
        }

        private T Value { get; set; }

        /// <summary>
        /// Unwrapping a null Ref throws NullReferenceException.
        /// </summary>
        public static implicit operator T(Ref<T> other) {
            return other.Value;
        }

        public static implicit operator Ref<T>(T other) {
            return new Ref<T>(other);
        }

        public static bool operator ==(Ref<T> r1, Ref<T> r2) {
            if (ReferenceEquals(r1, r2)) { 
                return true;
            }
            if (ReferenceEquals(r1, null) ||
                ReferenceEquals(r2, null)) { 
                return false; 
            }

            return r1.Equals(r2);
        }

        public static bool operator !=(Ref<T> r1, Ref<T> r2) {
            return !(r1 == r2);
        }

        protected bool Equals(Ref<T> other) {
            return Value.Equals(other.Value);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            // Runtime types must match exactly, so an instance of a class derived from Ref never
            // equals a plain Ref.
            if (obj.GetType() != GetType()) { return false; }
            return Equals((Ref<T>)obj);
        }

        public override int GetHashCode() {
            return Value.GetHashCode();
        }
    }
}
