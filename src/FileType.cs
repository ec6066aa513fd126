using System;

namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Numbers file kinds explicitly from 0 to 8. Body is the default value, and reordering the
    /// members does not change their numbers.
    /// </summary>
    [Serializable()]
    public enum FileType
    {
        Body = 0,
        Attachment = 1,
        Image = 2,
        UDA = 3,
        CoverPage = 4,
        TemplateImage = 5,
        FaxSupportFile = 6,
        MIFfile = 7,
        MIDfile = 8
    }
}
