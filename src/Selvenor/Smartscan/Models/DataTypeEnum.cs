/*
 * Data types numbered 1 to 7, used by GroupExtFieldDto.DataType.
 */
using System;

namespace Selvenor.Smartscan.Models
{
    public enum DataTypeEnum
    {
        Text = 1,
        Number = 2,
        DecimalNumber = 3,
        Boolean = 4,
        DateTime = 5,
        Time = 6,
        File = 7
    }
}
