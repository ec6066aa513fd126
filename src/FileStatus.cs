using System;

namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Marks a file as Active (1) or Deleted (0), so a default-initialized value reads as Deleted.
    /// </summary>
    [Serializable()]
    public enum FileStatus
    {
        Deleted = 0,
        Active = 1
    }
}
