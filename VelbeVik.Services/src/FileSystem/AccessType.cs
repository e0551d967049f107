/*
 * A flags enum: ReadWrite is 3, the bitwise OR of Read (1) and Write (2).
 */
namespace VelbeVik.Services.FileSystem
{
    using System;

    [Flags]
    public enum AccessType
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3,
    }
}
