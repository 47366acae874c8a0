/*
 * Contract for a named SQL configuration template that carries its list of XmlSerializer-mapped
 * USP entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Belbeto.GanttLib.DataConfig
{
    public interface IConfigBase
    {
        /// <summary>
        /// SQL专用：配置模版名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// SQL专用：配置模版的USP集合
        /// </summary>
        List<USP> USPS { get; set; }
    }
}
