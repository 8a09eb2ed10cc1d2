/*
 * Twelve members, Field0 to Field11, each equal to the number in its name.
 */
namespace Fields {
    internal enum Field : int {
        Field0 = 0,
        Field1 = 1,
        Field2 = 2,
        Field3 = 3,
        Field4 = 4,
        Field5 = 5,
        Field6 = 6,
        Field7 = 7,
        Field8 = 8,
        Field9 = 9,
        Field10 = 10,
        Field11 = 11,
    }
}
