// Stand-in for Sirenix Odin Inspector: editor-only attributes that do nothing in a player.
using System;

namespace Sirenix.OdinInspector
{
    public enum TitleAlignments { Left }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TitleGroupAttribute : Attribute
    {
        public TitleGroupAttribute(string title, string subtitle = null, TitleAlignments alignment = TitleAlignments.Left, bool horizontalLine = true, bool boldTitle = true, bool indent = false, float order = 0) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TableListAttribute : Attribute { }
}
