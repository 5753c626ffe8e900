/*
 * Mutable three-value holder: the parameterless constructor sets each item to its type default,
 * the other stores the given values, and every item remains settable afterwards.
 */
namespace Selvenor.Smartscan
{
    public class Triplet<T1, T2, T3>
    {
        public Triplet()
        {
            Item1 = default(T1);
            Item2 = default(T2);
            Item3 = default(T3);
        }

        public Triplet(T1 item1, T2 item2, T3 item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }

        public T1 Item1 { get; set; }

        public T2 Item2 { get; set; }

        public T3 Item3 { get; set; }
    }
}
