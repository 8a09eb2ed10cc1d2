/*
 * Twenty-six contiguous values from 0 to 25: thirteen numbered steps, then thirteen add, delete,
 * update, parameter and current kinds.
 */
namespace Sequences {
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
        /// <summary>
        /// Add takes 13, the value right after Step12.
        /// </summary>
        Add = 13,
        AddChild = 14,
        AddDir = 15,
        AddFile = 16,
        Current = 17,
        Delete = 18,
        DeleteFile = 19,
        ParameterAdded = 20,
        ParameterChanged = 21,
        ParameterRemoved = 22,
        Parameterization = 23,
        Update = 24,
        UpdateFile = 25,
    }
}
