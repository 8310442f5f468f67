/*
 * Names upper and lower case for A to D, with uppers even and lowers odd, running from UpperA 0 to
 * LowerD 7.
 */
namespace CaseMappings {
    [System.ComponentModel.Browsable(false)]
    enum LetterCase : int {
        UpperA = 0,
        LowerA = 1,
        UpperB = 2,
        LowerB = 3,
        UpperC = 4,
        LowerC = 5,
        UpperD = 6,
        LowerD = 7
    }
}
