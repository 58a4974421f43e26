/*
 * Builds a VctVectorData from a VCT file by reading its head, feature-code list and table
 * structures through one stream reader, and writes those three sections back out. The two Get
 * methods differ only in which feature-code reader they call and in the MDB flag; each replaces
 * whatever the VctVectorData property held before, stores the new object there and returns it. The
 * reader is closed before returning, whether the read succeeds or fails. ExportVCTJG expects an
 * object whose head, feature codes and table structures are already filled, such as one returned
 * by the Get methods.
 */
using TALDAVEL.Framework.VCT.Entity;
using System;
using System.IO;

namespace TALDAVEL.Framework.VCT.Helper
{
    /// <summary>
    ///VCT转换帮助类----从VCT几何矢量格式转换为IPSERVER能读取的格式
    ///   ------说明文档参见：国土矢量数据交换格式规定Ver1.0
    ///   ------封装对应的事件传出来。
    /// </summary>
    public class VCTFileConvertHelper
    {
        /// <summary>
        /// Backing field for VctVectorData; each Get call overwrites it, so one helper instance
        /// holds only the most recently read file.
        /// </summary>
        private VctVectorData vctvectorData;

        /// <summary>
        /// 矢量数据实体占位符
        /// </summary>
        public VctVectorData VctVectorData
        {
            get { return vctvectorData; }
            set { vctvectorData = value; }
        }

        /// <summary>
        /// 根据VCT文件来获取VctVectorData对象
        /// </summary>
        /// <param name="vctfilepath">VCT文件的路径（.vct/.mdb）</param>
        /// <param name="mdbToVct">是否为mdb转化为vct文件</param>
        public VctVectorData GetVctVectorData(string vctfilepath, bool mdbToVct)
        {
            try
            {
                this.VctVectorData = new VctVectorData();
                this.VctVectorData.IsMDBToVCT = mdbToVct;
                VctVectorData.VCTFilePath = vctfilepath;
                VctVectorData.VctHead = new VctHeadEntity();
                // The reader returned by the head parser is handed in turn to the next two calls,
                // which read on from where the previous one stopped, so their order matters.
                VctVectorData.VCTStreamReader = VctVectorData.VctHead.SetValueByVCTFile(vctfilepath);
                VctVectorData.SetFeatureCodeTypeList(VctVectorData.VCTStreamReader);
                VctVectorData.SetTableStructureList(VctVectorData.VCTStreamReader);
                // If either set step throws, the catch closes the reader before rethrowing.
                VctVectorData.VCTStreamReader.Dispose();
                return VctVectorData;
            }
            catch (Exception err)
            {
                // The null-conditional matters when the failure happens inside SetValueByVCTFile,
                // before any reader has been assigned.
                VctVectorData.VCTStreamReader?.Dispose();
                throw err;
            }

        }
        
        /// <summary>
        /// 根据VCT文件来获取VctVectorData对象
        /// </summary>
        /// <param name="vctfilepath">VCT文件的路径（.vct/.mdb）</param>
        public VctVectorData GetVctVectorDataForGDB(string vctfilepath)
        {
            try
            {
                this.VctVectorData = new VctVectorData();
                // Same steps as GetVctVectorData with the MDB flag fixed to false; only the
                // feature-code step differs.
                this.VctVectorData.IsMDBToVCT = false;
                VctVectorData.VCTFilePath = vctfilepath;
                VctVectorData.VctHead = new VctHeadEntity();
                VctVectorData.VCTStreamReader = VctVectorData.VctHead.SetValueByVCTFile(vctfilepath);
                // The GDB-specific reader replaces SetFeatureCodeTypeList; the table-structure
                // step that follows is shared with the other method.
                VctVectorData.SetFeatureCodeTypeListForGDB(VctVectorData.VCTStreamReader);
                VctVectorData.SetTableStructureList(VctVectorData.VCTStreamReader);
                VctVectorData.VCTStreamReader.Dispose();
                return VctVectorData;
            }
            catch (Exception err)
            {
                VctVectorData.VCTStreamReader?.Dispose();
                throw err;
            }

        }

        /// <summary>
        /// 将VCT文件头、要素类型和表结构写入输出流
        /// </summary>
        /// <param name="vectordata">矢量数据</param>
        /// <param name="sw">输出流</param>
        public void ExportVCTJG(VctVectorData vectordata, StreamWriter sw)
        {
            try
            {
                // Sections are written in the order head, feature codes, table structures, each
                // followed by three blank lines; the caller owns sw and must flush and close it.
                vectordata.VctHead.HeadWriter(sw);
                sw.WriteLine();
                sw.WriteLine();
                sw.WriteLine();
                vectordata.FeatureCodeTypeWriter(sw);
                sw.WriteLine();
                sw.WriteLine();
                sw.WriteLine();
                vectordata.TableStructureWriter(sw);
                sw.WriteLine();
                sw.WriteLine();
                sw.WriteLine();
            }
            catch (Exception err)
            {
                throw err;
            }
        }
    }
}
