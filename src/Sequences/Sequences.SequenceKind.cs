namespace Sequences {
    /// <summary>
    /// The values are contiguous from 0 to 12 and follow the step order.
    /// </summary>
    public enum SequenceKind : int {
        Step0 = 0,
        Step1 = 1,
        Step2 = 2,
        Step3 = 3,
        Step4 = 4,
        Step5 = 5,
        Step6 = 6,
        Step7 = 7,
        Step8 = 8,
        Step9 = 9,
        Step10 = 10,
        Step11 = 11,
        Step12 = 12,
    }
}
