#region Imports
using System.ComponentModel.Design;
using System.Globalization;                 // NumberStyles
using System.IO.IsolatedStorage;
using System.Resources;
using System.Runtime.CompilerServices;     // CallerMemberName
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Win32;
using Microsoft.Windows.Design; 

using VELDATIX.InputControls;
using VELDATIX.InputControls.Properties;

using Licensing;
using VELDATIX.InputControls.Common;
#endregion
