/*
 * Nine question input kinds numbered 1 to 9; the default 0 has no name.
 */
using System;

namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eQuestionType
    {
        Text = 1, Integer = 2, Decimal = 3, Boolean = 4, TriState = 5,
        YesNo = 6, Comment = 7, DropdownSelect = 8, RadioButtonSelect = 9
    }
}
