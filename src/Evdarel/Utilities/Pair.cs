/*
 * Generic struct whose two values anyone can read but only the constructor sets; Pair.Create
 * infers both type arguments.
 */
namespace Evdarel.Utilities {
    public struct Pair<TFirst, TSecond>{
        /// <summary>
        /// this() zero-initializes the struct first, which lets the auto-property setters run in
        /// the constructor.
        /// </summary>
        public Pair(TFirst first, TSecond second) : this() {
            First = first;
            Second = second;
        }
        public TFirst First { get; private set; }
        public TSecond Second { get; private set; }
    }

    public static class Pair {
        public static Pair<TFirst, TSecond> Create<TFirst, TSecond>(TFirst first, TSecond second) {
            return new Pair<TFirst, TSecond>(first, second);
        }
    }
}
