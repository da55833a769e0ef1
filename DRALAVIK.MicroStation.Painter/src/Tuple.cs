/*
 * Read-only three-item container. The static New factory lets the compiler infer all three type
 * arguments from the values passed.
 */
using System;

namespace DRALAVIK.MicroStation.Painter {
    public class Tuple<T1, T2, T3> {

        public T1 Item1 { get; private set; }
        public T2 Item2 { get; private set; }
        public T3 Item3 { get; private set; }

        public Tuple(T1 item1, T2 item2, T3 item3) {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }
    }

    public static class Tuple {
        public static Tuple<T1, T2, T3> New<T1, T2, T3>(T1 item1, T2 item2, T3 item3) {
            return new Tuple<T1, T2, T3>(item1, item2, item3);
        }
    }

}
