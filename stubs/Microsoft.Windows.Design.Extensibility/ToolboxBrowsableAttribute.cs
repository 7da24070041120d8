// Stand-in for ToolboxBrowsableAttribute of Visual Studio's designer assembly Microsoft.Windows.Design.Extensibility,
// which no package registry serves: it only marks a type as shown in or hidden from the designer's toolbox.
using System;

namespace Microsoft.Windows.Design
{
    public sealed class ToolboxBrowsableAttribute : Attribute
    {
        public ToolboxBrowsableAttribute(bool browsable)
        {
        }
    }
}
