/*
 * Describes the shape of the version XML read by UpdateChecker, with a VersionInfo root element
 * and one string element per property.
 */
namespace MelleRiaAutoUpdater
{
    using System;
    using System.Xml.Serialization;
    /// <summary>
    /// UpdateChecker reads only Version and DownloadFile. DownloadFile is a file name relative to
    /// the folder of the version file.
    /// </summary>
    [Serializable]
    [XmlRoot("VersionInfo")]
    public class VersionInfo
    {
        /// <summary> 
        /// 覆盖版本号
        ///</summary> 
        [XmlElement("Version")]
        public string Version
        {
            get;
            set;
        }

        /// <summary> 
        /// 更新日期
        ///</summary> 
        [XmlElement("UpdateDate")]
        public string UpdateDate
        {
            get;
            set;
        }

        /// <summary> 
        /// 变更描述
        ///</summary> 
        [XmlElement("Changes")]
        public string Changes
        {
            get;
            set;
        }


        /// <summary> 
        /// 下载文件名
        ///</summary> 
        [XmlElement("DownloadFile")]
        public string DownloadFile
        {
            get;
            set;
        }

    }
}
