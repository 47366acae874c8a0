/*
 * Shared shape of groups and tiles: cloneable, sortable, with icon, flag and module-admin strings.
 */
using System;
using Belbeto.Framework;

namespace Belbeto.Portal.Metro
{
    public interface IMetroEntity : ICloneable,ISort
    {
        string Icon { get; set; }
        int Flag { get; set; }
        string ModuleAdminIds { get; set; }
        string ModuleAdminNames { get; set; }
    }
}
