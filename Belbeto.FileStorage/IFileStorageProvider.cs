/*
 * Declares what a file storage backend provides: create, update, delete and copy file content, and
 * read a file's content or profile by id. Two obsolete members return profile tables by source id.
 */
using System;
using System.Data;
using System.Collections.Generic;
namespace  Belbeto.FileStorage
{
    public interface IFileStorageProvider
    {
        void CreateFile(FileEntity entity);
        void DeleteFile(Guid fileId);
        void UpdateFile(FileEntity entity);
        FileEntity GetContent(Guid fileId);
        FileEntity GetProfile(Guid fileId);
        void CopyContent(Guid oldFileId, Guid newFileId);

        #region 对于非文件存储方式特性的方法不建议写入文件存储接口（此类方法为业务方法，跟如何存储文件没有关系，只需要读取原数据即可）。

        [Obsolete("对于非文件存储方式特性的方法不建议写入接口（此类方法为业务方法，跟如何存储文件没有关系，只需要读取原数据即可）。")]
        DataTable GetProfilesBySourceId(Guid sourceId);
        [Obsolete("对于非文件存储方式特性的方法不建议写入接口（此类方法为业务方法，跟如何存储文件没有关系，只需要读取原数据即可）。")]
        DataTable GetProfilesBySourceIds(List<Guid> sourceIds);

        #endregion
    }
}
