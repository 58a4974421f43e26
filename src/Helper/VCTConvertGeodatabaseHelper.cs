/*
 * Converts a VCT text file into an ArcGIS geodatabase: an Access .mdb, a file .gdb, or an SDE
 * database reached through a key=value connection string. VCTConvertGeodatabse makes sure a
 * sidecar "_idx" folder of index files exists, parses the VCT structures, creates the schema (one
 * feature dataset, one feature or annotation class per feature code and one plain table per
 * geometry-less structure), and then calls ConvertVCT to load rows. ConvertVCT scans the VCT once
 * to record where the attribute section and the variable-length strings sit. It then fills tables
 * and feature classes by seeking one shared FileStream to byte offsets taken from the index files.
 * Geometry is rebuilt as WKB byte arrays flagged little-endian (NDR), and polygons are stitched
 * from arcs located through TopoArcs.idx. Layer names made unique during schema creation are
 * written back into the feature-code entities, so schema creation must run before loading.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.VCT.Entity;
using TALDAVEL.Framework.VCT.Enums;
using TALDAVEL.Framework.VCT.Extend;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using System.Text.RegularExpressions;
using System.Text;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;

namespace TALDAVEL.Framework.VCT.Helper
{
   public partial class VCTConvertGeodatabaseHelper
    {

       private bool isstop = false;
       public bool IsStop
       {
           get { return isstop; }
           set { isstop = value; }
       }

       /// <summary>
       /// Folder under which the .mdb or .gdb is created and under which VARBIN files are copied;
       /// when databaseType is 2 it instead holds the SDE connection string, and
       /// VCTConvertGeodatabse returns it unchanged.
       /// </summary>
       public string RootPath { get; set; }
       /// <summary>
       /// sde
       /// </summary>
       public string DatabaseType { get; set; }
       /// <summary>
       /// Entry point: databaseType 0 gives an Access .mdb, 1 a file .gdb and 2 loads into an
       /// existing SDE database described by RootPath. It returns the .mdb or .gdb path, or the SDE
       /// connection string. Exceptions are rethrown to the caller, and any .mdb or .gdb already at
       /// the target path is removed first.
       /// </summary>
       public string VCTConvertGeodatabse(string vctfilepath,int databaseType,bool iscreateidx=false,bool newName=false)
        {
            try
            {
                if (string.IsNullOrEmpty(RootPath))
                {
                    throw (new Exception("数据库保存路径为空！"));
                }

                // When the caller did not force index creation, indexes are built only if the
                // sidecar folder is missing or holds no .idx file. For an input named a.vct the
                // folder is a_idx beside it, and a folder holding one file with extension .IDX
                // (case-insensitive) is enough to skip creation.
                if (!iscreateidx) {
                    //检查是否需要生成索引
                    string strIdxFolder = Path.Combine(Path.GetDirectoryName(vctfilepath), Path.GetFileNameWithoutExtension(vctfilepath) + "_idx");
                    if (Directory.Exists(strIdxFolder))
                    {
                        DirectoryInfo folder = new DirectoryInfo(strIdxFolder);
                        FileInfo[] files = folder.GetFiles();
                        if (files != null && files.Length > 0 && files.Where(x => x.Extension.Equals(".idx", StringComparison.CurrentCultureIgnoreCase)).Count()>0)
                        {
                            iscreateidx = false;
                        }
                        else {
                            iscreateidx = true;
                        }
                    }
                    else {
                        iscreateidx = true;
                    }
                }
                
                // The index files must exist before loading, because ConvertVCT reads TopoArcs.idx
                // and one .idx per attribute table from this folder to find the byte offsets of
                // features.
                if (iscreateidx)
                {
                    VCTIndexHelper helper = new VCTIndexHelper();
                    helper.CreateIdxByVCTFile(vctfilepath, false);
                }
                
                VCTFileConvertHelper helperdata = new VCTFileConvertHelper();
               // The parsed header, table structures and feature codes returned here drive
               // everything that follows: the projection string, the schema and the list of tables
               // to fill.
               VctVectorData _vctdata = helperdata.GetVctVectorData(vctfilepath,false);
               string prjstr = GetprjStr(_vctdata);
               string _GeodatabasePath = string.Empty;
               // For SDE nothing is created here: the target database must already hold matching
               // tables and feature classes, since ConvertVCT only opens them by name.
               if (databaseType == 2)
               {
                   _GeodatabasePath = RootPath;
               }
               else
               { 
               
                   string databasenName=string.Empty;
                   if (databaseType == 0)
                   {
                       // The .mdb is named after the VCT file, and an existing file of that name
                       // is deleted so that the workspace factory can create a fresh one.
                       databasenName = Path.GetFileNameWithoutExtension(vctfilepath) + ".mdb";

                       _GeodatabasePath = Path.Combine(RootPath, databasenName);
                       if (File.Exists(_GeodatabasePath))
                       {
                           File.Delete(_GeodatabasePath);
                       }

                   }
                   else if (databaseType == 1)
                   {
                       // With newName the .gdb gets a 32-character hex name from a GUID with its
                       // dashes removed, so repeated conversions of the same VCT never collide;
                       // otherwise it is named after the VCT file and any existing folder of that
                       // name is removed.
                       if (newName)
                       {
                           databasenName = Guid.NewGuid().ToString().Replace("-", "") + ".gdb";
                       }
                       else
                       {
                           databasenName = Path.GetFileNameWithoutExtension(vctfilepath) + ".gdb";
                       }
                       _GeodatabasePath = Path.Combine(RootPath, databasenName);
                       if (Directory.Exists(_GeodatabasePath))
                       {
                           //必须先删除文件夹
                           DeleteFolder(_GeodatabasePath);

                       }
                   }
                   
                   if (!Directory.Exists(RootPath))
                   {
                       Directory.CreateDirectory(RootPath);
                   }
                   // Creates the workspace and its whole schema. This must happen before
                   // ConvertVCT, which opens every class and table by name and relies on the TCMC
                   // values renamed here.
                   CreateGeodatabaseFile(RootPath, databasenName, _vctdata, prjstr, databaseType);
               }

                // Loading reopens the workspace from the path just built, so the schema-creation
                // workspace and this one are separate COM objects.
                ConvertVCT(_vctdata,vctfilepath, _GeodatabasePath, databaseType);

                return _GeodatabasePath;
            }
            catch (System.Exception ex)
            {

                throw (ex);
            }
        }


       /// <summary>
       /// Deletes a directory tree recursively, clearing ReadOnly attributes first because
       /// File.Delete refuses read-only files. Every error is swallowed, per entry and overall, so
       /// the method never throws and a partly deleted tree may remain.
       /// </summary>
       public static void DeleteFolder(string dir)
       {
           try
           {
               if (Directory.Exists(dir))
               {
                   foreach (string d in Directory.GetFileSystemEntries(dir))
                   {
                       try
                       {
                           if (File.Exists(d))
                           {
                               FileInfo fi = new FileInfo(d);
                               // The attribute flags are checked through their string form; a file
                               // flagged ReadOnly together with other flags still matches because
                               // IndexOf searches the whole combined name.
                               if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                                   fi.Attributes = FileAttributes.Normal;
                               File.Delete(d);
                           }
                           else
                               DeleteFolder(d);
                       }
                       catch { }
                   }
                   // Directory.Delete without the recursive flag only succeeds once every entry
                   // has been removed above; if it fails, the outer catch hides the error.
                   Directory.Delete(dir);
               }
           }
           catch
           { }
       }
       /// <summary>
       /// Loads data into an already created workspace. A first pass over the whole VCT records the
       /// attribute-section offset and the variable-length string offsets, then non-geometry tables
       /// are filled, then each feature class is filled from its .idx file. Only SDE loads run
       /// inside an edit session, which is saved on success and discarded on error.
       /// </summary>
       private void ConvertVCT(VctVectorData vctdata,string vctfilepath, string geodatabasePath,int geodatabaseType = 0)
        {
            try
            {
                using (FileStream fs = File.OpenRead(vctfilepath))
                {
                    //属性的位置
                    long attributefilepposition = 0;
                    //字符集字典
                    Dictionary<long, VctPositionEntity> dicvarchar = new Dictionary<long, VctPositionEntity>();
                    //常量字典
                    Dictionary<string, long> dicConstant = new Dictionary<string, long>();
                    Dictionary<string, long> dicRelationtable = new Dictionary<string, long>();
                    Dictionary<string, long> dicRepresentation = new Dictionary<string, long>();

                    // First pass: reads every line to the end of the file. The constant,
                    // relation-table and representation dictionaries are created here and passed
                    // on, but this switch only fills the varchar dictionary and the attribute
                    // offset.
                    string text = VCTIndexHelper.ReadLine(fs);
                    while (text != null)
                    {
                        text = text.Trim().ToUpper();
                        switch (text)
                        {
                            case "ATTRIBUTEBEGIN":
                                // The stream position right after the ATTRIBUTEBEGIN line is
                                // remembered so that InsertDataToNoneGeoTable can later jump
                                // straight to the first attribute table.
                                attributefilepposition = fs.Position;
                                break;
                            case "VARCHARBEGIN":
                                // SetVarcharValueToDic consumes lines up to VARCHAREND itself, so
                                // the outer loop resumes after that section instead of reading the
                                // strings again.
                                SetVarcharValueToDic(fs, dicvarchar, vctdata.VctHead.Separator);
                                break;
                            default:
                                break;
                        }
                        text = VCTIndexHelper.ReadLine(fs);
                    }

                    using (ComReleaser comReleaser = new ComReleaser())
                    {
                        IWorkspaceEdit pWorkspaceEdit = null;
                        IWorkspaceFactory pWorkSpaceFactory = null;
                        IFeatureWorkspace pFeatureWorkSpace = null;
                        IPropertySet propertySet = null;

                        // Each database type needs its own workspace factory: file-based types
                        // open by path, while SDE opens from a property set built from the
                        // connection string.
                        if (geodatabaseType == 0)
                        {
                            pWorkSpaceFactory = new AccessWorkspaceFactoryClass();
                            pFeatureWorkSpace = pWorkSpaceFactory.OpenFromFile(geodatabasePath, 0) as IFeatureWorkspace;
                        }
                        else if (geodatabaseType == 1)
                        {
                            pWorkSpaceFactory = new FileGDBWorkspaceFactoryClass();
                            pFeatureWorkSpace = pWorkSpaceFactory.OpenFromFile(geodatabasePath, 0) as IFeatureWorkspace;
                        }
                        else if (geodatabaseType == 2) {

                            pWorkSpaceFactory = new SdeWorkspaceFactoryClass();
                            propertySet = new PropertySetClass();
                            comReleaser.ManageLifetime(propertySet);
                            // The connection string is parsed as key=value pairs separated by
                            // semicolons; for example "SERVER=s;INSTANCE=i" sets two properties. A
                            // pair without '=' makes properval[1] fail with an index error, and a
                            // value that itself contains '=' is cut at its first '='.
                            string[] strs = geodatabasePath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var item in strs)
                            {
                                string[] properval = item.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                                if (!string.IsNullOrWhiteSpace(properval[0]))
                                {
                                    propertySet.SetProperty(properval[0], properval[1]);
                                }
                            }

                           
                            pFeatureWorkSpace = pWorkSpaceFactory.Open(propertySet,0) as IFeatureWorkspace;
                            pWorkspaceEdit = pFeatureWorkSpace as IWorkspaceEdit;
                            // An edit session with one edit operation wraps the whole SDE load;
                            // the finally block below stops and saves it, so every insert is
                            // committed together.
                            pWorkspaceEdit.StartEditing(false);
                            pWorkspaceEdit.StartEditOperation();
                        }
                       
                        comReleaser.ManageLifetime(pWorkspaceEdit);
                        comReleaser.ManageLifetime(pFeatureWorkSpace);
                        comReleaser.ManageLifetime(pWorkSpaceFactory);
                        try
                        {


                            //首先插入没有几何图形的数据
                            if (vctdata.TableStructureList.Count(x => x.NoneGeometry) > 0)
                            {

                                // The list is a copy made by ToList, so InsertDataToNoneGeoTable
                                // can remove finished tables from it without touching
                                // vctdata.TableStructureList.
                                List<VctTableStructureEntity> nonegeotable = vctdata.TableStructureList.Where(x => x.NoneGeometry).ToList();

                                // The stream is at end of file after the first pass, so it is
                                // moved back to the line after ATTRIBUTEBEGIN before the attribute
                                // records are read.
                                fs.Position = attributefilepposition;

                                InsertDataToNoneGeoTable(fs, vctdata, dicvarchar, pFeatureWorkSpace, nonegeotable);
                            }

                            //插入有几何图形的数据
                            //根据索引去源文件读取数据插入到数据库

                            string indexfolderpath = Path.Combine(Path.GetDirectoryName(vctfilepath), Path.GetFileNameWithoutExtension(vctfilepath) + "_idx");

                            //读取边索引，要素获取几何数据的时候，线、面有引用线的情况
                            Dictionary<long, VCTIDXEntity> dictopoline = new Dictionary<long, VCTIDXEntity>();
                            // TopoArcs.idx maps arc identifiers to their offsets in the VCT.
                            // Polygons reference arcs by identifier instead of holding
                            // coordinates, so this map must be loaded before any polygon class is
                            // filled; if the file is absent the map stays empty and polygons get
                            // no rings.
                            string idxfilepath = Path.Combine(indexfolderpath, "TopoArcs.idx");

                            if (File.Exists(idxfilepath))
                            {
                                ReadTopoArcsIDX(dictopoline, idxfilepath);
                            }
                            // Several feature codes may share one attribute table and therefore
                            // one .idx file; the paths already processed are kept here so each
                            // file is loaded once.
                            List<string> idxlist = new List<string>();

                            #region
                            // 查找具有几何图形的图层索引文件读取，逐个要素类插入
                            foreach (VctFeatureCodeEntity item in vctdata.FeatureCodeTypeList)
                            {
                                //找到属性表是否在候选列表
                                VctTableStructureEntity tablestruct = vctdata.TableStructureList.FirstOrDefault(x => x.TableName == item.AttributeTableName);
                                // A feature code whose attribute table has no structure gets no
                                // class in CreateFeatureClassToMdb, so it is skipped here as well.
                                if (tablestruct == null)
                                {
                                    continue;
                                }

                                //要素编码的索引文件
                                idxfilepath = Path.Combine(indexfolderpath, item.AttributeTableName + ".idx");
                                // The path is added to idxlist before its existence is checked, so
                                // a missing file is also only checked once.
                                if (idxlist.Count(x => x == idxfilepath) > 0)
                                {
                                    //数据已经加载过
                                    continue;
                                }
                                idxlist.Add(idxfilepath);
                                if (!File.Exists(idxfilepath))
                                {
                                    continue;
                                }

                                // The dictionaries are passed by reference, so varchar entries
                                // removed while one class is loaded are no longer available to
                                // later classes.
                                InsertDataPointAndLine(fs, vctdata, dicvarchar, pFeatureWorkSpace, idxfilepath, dictopoline, dicConstant, dicRelationtable, dicRepresentation);
                            } 
                            #endregion


                            
                        }
                        catch (System.Exception ex)
                        {

                            // On failure during an SDE load, the current operation is aborted and
                            // editing stopped without saving; pWorkspaceEdit is set to null so the
                            // finally block does not try to stop the session a second time.
                            if (pWorkspaceEdit!=null)
                            {
                                pWorkspaceEdit.AbortEditOperation();
                                pWorkspaceEdit.StopEditing(false);
                                pWorkspaceEdit = null;
                            }
                            throw (ex);
                        }
                        finally
                        {
                            // Reached only when loading succeeded, or when the workspace was never
                            // in an edit session, since the catch block cleared pWorkspaceEdit;
                            // StopEditing(true) saves the edits.
                            if (pWorkspaceEdit != null)
                            {
                                pWorkspaceEdit.StopEditOperation();
                                pWorkspaceEdit.StopEditing(true);
                            }
                        }
                    }




                }
            }
            catch (System.Exception ex)
            {

                throw (ex);
            }
        }

        /// <summary>
        /// Reads attribute tables from the current stream position, which the caller sets to just
        /// after ATTRIBUTEBEGIN. A table starts with its name line, continues with record lines and
        /// ends with TABLEEND. Only tables in nonegeotable are inserted, and the loop ends early
        /// once every such table has reached TABLEEND, because each finished table is removed from
        /// the list.
        /// </summary>
        private void InsertDataToNoneGeoTable(FileStream streamReader, VctVectorData vctdata, Dictionary<long, VctPositionEntity> dicvarchar, IFeatureWorkspace pFeatureWorkSpace, List<VctTableStructureEntity> nonegeotable)
        {

            using (ComReleaser comReleaser = new ComReleaser())
            {

                IFields pFlds = null;
                ITable pTable = null;
                ICursor pTableCursor = null;
                IRowBuffer pRowBuff = null;

                List<VctColumnItem> ColumnNameList = null;
                string currenttablename = string.Empty;
                string text = string.Empty;

                // Lines are read with VCTIndexHelper.ReadLine from the shared stream; the finally
                // block below advances to the next line on every iteration, including those ended
                // by continue.
                long posiiton = streamReader.Position;
                text = VCTIndexHelper.ReadLine(streamReader).Trim(); 

                //属性部件结束
                while (!text.Equals("ATTRIBUTEEND", StringComparison.CurrentCultureIgnoreCase)&& nonegeotable.Count>0)
                {
                    try
                    {
                        // Blank lines are skipped; because of the finally block, continue still
                        // reads the next line instead of looping forever on the same one.
                        if (string.IsNullOrWhiteSpace(text))
                            continue;

                        #region
                        // TABLEEND closes the current table; removing it from nonegeotable lets
                        // the while condition stop as soon as all wanted tables are done. Names
                        // are compared case-insensitively by upper-casing both sides.
                        if (text.Equals("TABLEEND", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (!string.IsNullOrEmpty(currenttablename)&&nonegeotable.Count(x=>x.TableName.ToUpper()==currenttablename.ToUpper())>0)
                            {
                             
                                nonegeotable.Remove(nonegeotable.FirstOrDefault(x => x.TableName.ToUpper() == currenttablename.ToUpper()));
                              }

                            currenttablename = string.Empty;
                            continue;
                        }


                        #region Table开始插入字段值

                        // With no table open, the line is taken as a table name. Records of an
                        // unwanted table are therefore each tried as a name and dropped one by one
                        // until its TABLEEND resets the state.
                        if (string.IsNullOrEmpty(currenttablename))
                        {
                            currenttablename = text;
                            // The name check is case-insensitive, but the structure lookup below
                            // compares names exactly, so a table whose case differs from its
                            // structure finds no structure and fails on .Columns.
                            if (nonegeotable.Count(x=>x.TableName.ToUpper()==currenttablename.ToUpper())<=0)
                            {
                                //传入的数据没有这些属性表
                                currenttablename = String.Empty;
                                continue;
                            }


                            //插入
                            ColumnNameList = vctdata.TableStructureList.FirstOrDefault(x => x.TableName == currenttablename).Columns;

                            pTable = pFeatureWorkSpace.OpenTable(currenttablename);
                            if (pTableCursor != null)
                            {
                                pTableCursor.Flush();
                            }
                            // A buffered insert cursor is used per table; the previous table's
                            // cursor is flushed before being replaced so its buffered rows are
                            // written, and the final flush happens after the loop.
                            pTableCursor = pTable.Insert(true);
                            pFlds = pTableCursor.Fields;
                            pRowBuff = pTable.CreateRowBuffer();
                            comReleaser.ManageLifetime(pFlds);
                            comReleaser.ManageLifetime(pTable);
                            comReleaser.ManageLifetime(pTableCursor);
                            comReleaser.ManageLifetime(pRowBuff);
                            continue;
                        }
                        #endregion
                        #endregion
                        //属性字段
                        try
                        {
                            //去除前面的要素代码信息
                            text = text.Substring(text.IndexOf(vctdata.VctHead.Separator) + 1);

                            // The leading feature identifier has been cut off at the first
                            // separator; every character of the separator string then acts as a
                            // split point. With separator "," the line "12,a,,b" yields ["a", "",
                            // "b"], and values are matched to columns by position.
                            string[] ColumnValueArry = text.Split(vctdata.VctHead.Separator.ToArray());


                            // SetAttributeValue may seek the stream to read a varchar value, but
                            // GetVarcharValue restores the position, so the next record line is
                            // read from the right place.
                            SetAttributeValue(streamReader, vctdata, dicvarchar, pFlds, pRowBuff, ColumnNameList, ColumnValueArry);

                            pTableCursor.InsertRow(pRowBuff);
                        }
                        catch (System.Exception ex)
                        {

                            throw (ex);
                        }

                    }
                    finally
                    {
                        text = VCTIndexHelper.ReadLine(streamReader).Trim();
                    }

                }
                // Flushes the cursor of the last table opened, whose rows would otherwise stay in
                // the insert buffer.
                if (pTableCursor != null)
                {
                    pTableCursor.Flush();
                }
            }

        }


        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="ColumnNameList"></param>
        /// <param name="ColumnValueArry"></param>
        private void SetAttributeValue(FileStream streamReader, VctVectorData vctdata, Dictionary<long, VctPositionEntity> dicvarchar, IFields pFlds, IRowBuffer pRowBuff, List<VctColumnItem> ColumnNameList, string[] ColumnValueArry)
        {
            // Columns are taken in the order of the VCT table structure and paired with
            // ColumnValueArry by index, so the value array must have at least as many entries as
            // there are columns. Columns missing from the target fields, for example because the
            // field checker renamed them, are skipped silently.
            for (int i = 0; i < ColumnNameList.Count; i++)
            {
                int Index = pFlds.FindField(ColumnNameList[i].ColumnName);

                // The field is reset to null before the value is examined; the buffer is reused
                // for every row, so without this an empty value would keep the previous row's
                // content.
                if (Index == -1)
                {
                    continue;
                }
                //初始化字段值
                pRowBuff.set_Value(Index, DBNull.Value);

                // An empty value leaves the field null. Non-empty values then have every '&'
                // turned back into ',', since commas inside values are written as '&' in the file.
                if (string.IsNullOrEmpty(ColumnValueArry[i]))
                {
                    continue;
                }
                ColumnValueArry[i] = GetReplaceDH(ColumnValueArry[i]);

                // Dates accept two forms: longer than eight characters with a 'T' after the first
                // position is parsed as yyyyMMddTHH:mm:ss, and exactly eight characters as
                // yyyyMMdd. Any other length, or a parse failure caught below, leaves the field
                // null.
                if (pFlds.get_Field(Index).Type == esriFieldType.esriFieldTypeDate)
                {
                    try
                    {
                        DateTime? time = null;
                        if (ColumnValueArry[i].Length > 8 && ColumnValueArry[i].IndexOf('T') > 0)
                        {
                            time = DateTime.ParseExact(ColumnValueArry[i], "yyyyMMddTHH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
                        }
                        else if (ColumnValueArry[i].Length == 8)
                        {
                            time = DateTime.ParseExact(ColumnValueArry[i], "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                        }
                        if (time.HasValue)
                        {
                            pRowBuff.set_Value(Index, time.Value);
                        }

                    }
                    catch (Exception)
                    {
                    }
                    continue;
                }


                //VARBIN字段 特殊处理
                if (ColumnNameList[i].ColumnType==VctColumsTypeEnum.VARBIN)
                {
                    if (!string.IsNullOrEmpty(ColumnValueArry[i]))
                    {

                        // The structure owning this column list is found by reference equality of
                        // its Columns list, so the list passed in must be the very object from
                        // TableStructureList. The stored value is the path of the copied file, or
                        // an empty string when the source file does not exist.
                        string varbinpath = VarBinFileCoby(vctdata.TableStructureList.First(x => x.Columns == ColumnNameList).TableName, ColumnValueArry[i]);
                        pRowBuff.set_Value(Index, varbinpath);

                    }
                    continue;
                }

                //varchar字段值需要特殊处理，由位置前往指定位置读取数据
                if (ColumnNameList[i].ColumnType==VctColumsTypeEnum.VARCHAR)
                {

                    // A VARCHAR value in a record is an integer key into dicvarchar rather than
                    // the text itself. A key of zero or below, non-numeric text, or a key not in
                    // the dictionary stores an empty string.
                    int varcharkey = 0;
                    int.TryParse(ColumnValueArry[i], out varcharkey);
                    if (varcharkey > 0 && dicvarchar.ContainsKey(varcharkey))
                    {
                        pRowBuff.set_Value(Index, GetVarcharValue(streamReader, dicvarchar[varcharkey]));
                        // Each varchar entry is removed after it has been read, so a key
                        // referenced a second time yields an empty string.
                        dicvarchar.Remove(varcharkey);
                    }
                    else
                    {
                        pRowBuff.set_Value(Index, "");
                    }
                }
                else
                {
                     // All other types are stored as their raw string, leaving the conversion to
                     // the numeric or string field type to ArcObjects.
                     pRowBuff.set_Value(Index, ColumnValueArry[i]);
                }

            }
        }
        /// <summary>
        /// Turns every '&amp;' into ','; for example "a&amp;b" becomes "a,b". Used on attribute
        /// values and on annotation column values.
        /// </summary>
        private string GetReplaceDH(string inputstr)
        {
            return inputstr.Replace("&", ",");
        }


        #region 读取边索引
        /// <summary>
        /// 读取边索引
        /// </summary>
        /// <param name="idxfilepath"></param>
        /// <param name="dictopoline"></param>
        private void ReadTopoArcsIDX(Dictionary<long, VCTIDXEntity> dictopoline, string idxfilepath)
        {
            // Reads TopoArcs.idx into the arc map. Only lines between INDEXBEGIN and INDEXEND
            // count, and lines that do not split into exactly seven comma-separated fields are
            // skipped.
            using (FileStream fs = File.OpenRead(idxfilepath))
            {

                string text = VCTIndexHelper.ReadLine(fs);
                while (text != null)
                {
                    text = text.Trim().ToUpper();
                    if (text == "INDEXBEGIN")
                    {
                        text = VCTIndexHelper.ReadLine(fs).Trim();
                        #region
                        while (!text.Equals("INDEXEND", StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {

                                if (string.IsNullOrWhiteSpace(text))
                                    continue;
                                #region
                                string[] Index = text.Split(',');
                                if (Index.Length != 7)
                                {
                                    continue;
                                }

                                // Field 0 is the arc identifier and field 5 its byte offset in the
                                // VCT, where the arc's identifier line begins. int.Parse throws on
                                // a non-numeric identifier.
                                VCTIDXEntity idxentity = new VCTIDXEntity
                                {
                                    BSM = int.Parse(Index[0]),

                                    ShapePosition = long.Parse(Index[5]),
                                };



                                // Dictionary.Add throws on a repeated identifier, so a duplicate
                                // arc aborts the whole conversion.
                                dictopoline.Add(idxentity.BSM, idxentity); 
                                #endregion

                            }
                            finally
                            {
                                text = VCTIndexHelper.ReadLine(fs).Trim();
                            }


                        } 
                        #endregion

                        // Only the first index block is read; the method returns as soon as that
                        // block ends.
                        break;
                    }

                    text = VCTIndexHelper.ReadLine(fs).Trim();
                }
            }
        } 
        #endregion

        /// <summary>
        /// Loads one .idx file into its feature classes. Each seven-field index line gives a
        /// feature identifier (field 0), the offset of the feature in the VCT (field 5) and the
        /// offset of its attribute record (field 6). The method seeks the VCT to the feature,
        /// checks the identifier, switches class when the feature code changes, sets attributes and
        /// geometry, and inserts through a buffered cursor.
        /// </summary>
        private void InsertDataPointAndLine(FileStream streamReader, VctVectorData vctdata, Dictionary<long, VctPositionEntity> dicvarchar, IFeatureWorkspace pFeatureWorkSpace, string idxfilepath, Dictionary<long, VCTIDXEntity> dictopoline,Dictionary<string, long> dicConstant, Dictionary<string, long> dicRelationtable, Dictionary<string, long> dicRepresentation)
        {
            using (FileStream fsread = File.OpenRead(idxfilepath))
            {

                string line = VCTIndexHelper.ReadLine(fsread);
                while (line != null)
                {
                    line = line.Trim().ToUpper();
                    if (line == "INDEXBEGIN")
                    {
                        line = VCTIndexHelper.ReadLine(fsread).Trim();

                        using (ComReleaser comReleaser = new ComReleaser())
                        {
                            // One geometry environment serves all WKB conversions of this file,
                            // and the 256-byte buffer below is reused by every call to the
                            // buffered ReadLine.
                            IGeometryFactory3 factory = new GeometryEnvironmentClass() as IGeometryFactory3;
                            IFeatureClass pFeatureClass = null;
                            IFeatureCursor pFeatureCursor = null;
                            IFeatureBuffer pFeatureBuffer = null;
                            IFields pFlds = null;

                            comReleaser.ManageLifetime(factory);

                            List<VctColumnItem> ColumnNameList = null;
                            string OldTableName = string.Empty;
                            string currenttablename = string.Empty;

                            // Starts as ANNOTATION and is replaced at the first class switch,
                            // which always happens on the first valid line because OldTableName
                            // starts empty.
                            GeoTypeEnum geotype = GeoTypeEnum.ANNOTATION;

                            byte[] buffer = new byte[256];
                            #region 根据索引插入几何相关信息
                            while (!line.Equals("INDEXEND", StringComparison.CurrentCultureIgnoreCase))
                            {
                                try
                                {
                                    if (string.IsNullOrWhiteSpace(line))
                                    {
                                        continue;
                                    }

                                    string[] Index = line.Split(',');
                                    // Index lines that do not split into exactly seven fields,
                                    // such as header lines inside the block, are skipped.
                                    if (Index.Length != 7)
                                    {
                                        continue;
                                    }

                                    //读取文件要素编码相关信息起始位置
                                    streamReader.Position = long.Parse(Index[5]);

                                    // Reads the feature's first two lines: the identifier and the
                                    // feature code. The buffered ReadLine seeks back after the
                                    // second newline, so the stream ends up exactly at the start
                                    // of the geometry body.
                                    List<string> linelist = ReadLine(streamReader, buffer, 2);

                                    // A feature whose identifier line does not match the index
                                    // entry is skipped, which guards against an offset that points
                                    // at the wrong place.
                                    if (!(linelist != null && linelist.Count == 2) || linelist[0] != (Index[0]))
                                    {
                                        continue;
                                    }

                                    // A new class is opened only when the feature code differs
                                    // from the previous feature's, so features of one class listed
                                    // consecutively share one cursor and one buffer.
                                    if (OldTableName != linelist[1])
                                    {
                                        VctFeatureCodeEntity featurecodetype = vctdata.FeatureCodeTypeList.FirstOrDefault(x => x.Code == linelist[1]);

                                        if (featurecodetype == null)
                                        {
                                            // If the code is unknown, the entry whose attribute
                                            // table name equals the current layer name from the
                                            // previous switch is used instead; on the first switch
                                            // that name is empty, and a miss throws on the
                                            // property access below.
                                            featurecodetype = vctdata.FeatureCodeTypeList.FirstOrDefault(x => x.AttributeTableName == currenttablename);

                                        }

                                        ColumnNameList = vctdata.TableStructureList.FirstOrDefault(x => x.TableName == featurecodetype.AttributeTableName).Columns;

                                        // TCMC is the class name created in CreateGeodatabaseFile,
                                        // possibly with a numeric suffix added there, so schema
                                        // creation must have run on the same feature-code objects.
                                        currenttablename = featurecodetype.TCMC;

                                        geotype = featurecodetype.GeoType;
                                        //要素类表
                                        pFeatureClass = pFeatureWorkSpace.OpenFeatureClass(currenttablename);

                                        if (pFeatureCursor != null)
                                        {
                                            pFeatureCursor.Flush();
                                        }
                                        // The previous class's cursor is flushed before being
                                        // replaced so its buffered features are written; the last
                                        // cursor is flushed after the loop.
                                        pFeatureCursor = pFeatureClass.Insert(true);
                                        pFlds = pFeatureClass.Fields;
                                        pFeatureBuffer = pFeatureClass.CreateFeatureBuffer();
                                        comReleaser.ManageLifetime(pFeatureClass);
                                        comReleaser.ManageLifetime(pFeatureCursor);
                                        comReleaser.ManageLifetime(pFeatureBuffer);
                                        comReleaser.ManageLifetime(pFlds);
                                    }

                                    // The geometry body starts at the current position, which is
                                    // saved before the attribute record is read so the stream can
                                    // return here.
                                    OldTableName = linelist[1];

                                    //记录当前的位置
                                    long position = streamReader.Position;

                                    //处理属性字段
                                    //数据的起始位置
                                    string[] ColumnValueArry = null;
                                    // A positive field 6 is the offset of the attribute record; it
                                    // is read, the leading identifier is stripped up to the first
                                    // separator, tabs become line breaks, and the values are set.
                                    // Otherwise a fresh buffer is created so a feature without
                                    // attributes does not inherit the previous feature's values.
                                    // The line variable is reused here; the finally block
                                    // overwrites it with the next index line.
                                    long attributeposition = long.Parse(Index[6]);
                                    if (attributeposition > 0)
                                    {
                                        streamReader.Position = attributeposition;
                                        line = VCTIndexHelper.ReadLine(streamReader);
                                        line = RegexReplace(line.Substring(line.IndexOf(vctdata.VctHead.Separator) + 1));
                                        ColumnValueArry = line.Split(vctdata.VctHead.Separator.ToArray());
                                        SetAttributeValue(streamReader, vctdata, dicvarchar, pFlds, pFeatureBuffer, ColumnNameList, ColumnValueArry);
                                    }
                                    else
                                    {
                                        //没有属性记录的要素不沿用上一个要素的属性值
                                        pFeatureBuffer = pFeatureClass.CreateFeatureBuffer();
                                        comReleaser.ManageLifetime(pFeatureBuffer);
                                    }

                                    //处理几何属性
                                    streamReader.Position = position;
                                    // Point, line and polygon features get a WKB-built shape,
                                    // which may be null when the body has no usable coordinates.
                                    // Annotation features get a text element built from their
                                    // attribute values, so one without an attribute record is
                                    // inserted without an element.
                                    switch (geotype)
                                    {
                                        case GeoTypeEnum.POINT:
                                        case GeoTypeEnum.LINE:
                                        case GeoTypeEnum.POLYGON:
                                            var geo = GetGeo(streamReader, factory, geotype, dictopoline);
                                            pFeatureBuffer.Shape = geo;
                                            break;
                                        case GeoTypeEnum.ANNOTATION:
                                            IAnnotationFeature2 annoFeature = pFeatureBuffer as IAnnotationFeature2;
                                            if (ColumnValueArry!=null)
                                            {
                                                annoFeature.Status = esriAnnotationStatus.esriAnnoStatusPlaced;
                                                annoFeature.Annotation = GetAnnotation(streamReader, factory, ColumnNameList, ColumnValueArry);
                                            }
                                           
                                            break;
                                        default:
                                            break;
                                    }
                                    // Inserts through the buffered cursor; the buffer is reused,
                                    // so values not set for the next feature keep their current
                                    // content unless a fresh buffer was created.
                                    pFeatureCursor.InsertFeature(pFeatureBuffer);
                                }
                                catch (System.Exception ex)
                                {
                                    throw (ex);
                                }
                                finally
                                {
                                    line = VCTIndexHelper.ReadLine(fsread).Trim();
                                }

                            } 
                            #endregion
                            // Writes out the features still held in the last open cursor.
                            if (pFeatureCursor != null)
                            {
                                pFeatureCursor.Flush();
                            }
                        }
                        // Only the first INDEXBEGIN block of the file is processed.
                        break;
                    }

                    line = VCTIndexHelper.ReadLine(fsread);
                }
            }
        }

        /// <summary>
        /// 修复几何图形
        /// </summary>
        /// <param name="resultFeatureClass"></param>
        private void RepairGeometry(IFeatureClass resultFeatureClass)
        {
            try
            {
                // Runs the Repair Geometry geoprocessing tool in place on the given feature class
                // with overwrite allowed. A null result or any status other than succeeded becomes
                // an exception carrying the tool's messages.
                RepairGeometry repairTool = new RepairGeometry();
                repairTool.in_features = resultFeatureClass;
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                IGeoProcessorResult result = (IGeoProcessorResult)gp.Execute(repairTool, null);

                if (result == null || result.Status != esriJobStatus.esriJobSucceeded)
                {
                    throw (new Exception(ReturnMessages(gp)));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        //********************************************************//
        //* 函数名：ReturnMessages(ESRI.ArcGIS.Geoprocessor.Geoprocessor gp)
        //* 功能：处理计算后的结果信息
        //* 参数说明：ESRI.ArcGIS.Geoprocessor.Geoprocessor gp-->Geoprocessor对象
        //* 返回值：string
        //**************************<•>*************************//
        private string ReturnMessages(Geoprocessor gp)
        {
            // Joins all geoprocessor messages in order, each prefixed with '$' and followed by two
            // line breaks; returns an empty string when there are none.
            string returnmessages = "";
            if (gp.MessageCount > 0)
            {
                for (int Count = 0; Count <= gp.MessageCount - 1; Count++)
                {
                    returnmessages = returnmessages + "$" + gp.GetMessage(Count) + "\n\n";
                }
            }
            return returnmessages;
        }

        //********************************************************//
        //* 函数名：IsSelfCross
        //* 功能：几何图形是否存在自相交
        //* 参数说明：几何图形
        //* 返回值：bool
        //**************************<•>*************************//
       public bool IsSelfCross(IGeometry pGeometry)
        {
            // IsKnownSimple is cleared so the simplicity check is really computed instead of
            // trusting a cached flag. Returns true only when the geometry is non-simple because of
            // self intersections; any other non-simple reason returns false.
            ITopologicalOperator3 pTopoOperator = pGeometry as ITopologicalOperator3;
            pTopoOperator.IsKnownSimple = false;//判断图形是否为已知的简单

            esriNonSimpleReasonEnum reason = esriNonSimpleReasonEnum.esriNonSimpleOK;
            if (!pTopoOperator.get_IsSimpleEx(out reason))
            {
                if (reason == esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections)
                {
                    //处理图形相交的情况
                    return true;
                }
            }
            return false;
        }

        //********************************************************//
        //* 函数名：IsSimple
        //* 功能：简化几何图形，环先构造成面；简化后为空则还原并返回false
        //* 参数说明：几何图形
        //* 返回值：bool
        //**************************<•>*************************//
        public bool IsSimple(ref IGeometry PGeoMetry)
        {
            try
            {
                // Simplifies the geometry in place through the ref parameter. Null, empty and
                // point geometries return false unchanged. A ring is first turned into a polygon
                // because a ring cannot be simplified as a standalone part. If simplification
                // leaves nothing, the untouched clone is put back and false returned; any
                // exception also returns false.
                if (PGeoMetry == null || PGeoMetry.IsEmpty || PGeoMetry.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    return false;
                }

                IGeometry pOldGeometry = CopyGeoMetry(PGeoMetry);
                //将环集合转换为面对象
                if (PGeoMetry.GeometryType == esriGeometryType.esriGeometryRing)
                {
                    PGeoMetry = CreatePolygonfromRing((IRing)PGeoMetry);
                }

                IGeometryCollection geoColl = (PGeoMetry as IGeometryCollection);
                // GeometriesChanged marks the parts as modified so that cached state is not reused
                // by Simplify.
                geoColl.GeometriesChanged();

                ITopologicalOperator pTop = (PGeoMetry) as ITopologicalOperator;
                pTop.Simplify();
                if (PGeoMetry.IsEmpty)
                {
                    PGeoMetry = pOldGeometry;
                    return false;
                }
                return true;
            }
            catch (System.Exception)
            {

                return false;
            }
        }


        //********************************************************//
        //* 函数名：CopyGeoMetry(IGeometry PGeoMetry)
        //* 功能：复制图形
        //* 参数说明：几何图形
        //* 返回值：IGeometry
        //**************************<•>*************************//
        public IGeometry CopyGeoMetry(IGeometry PGeoMetry)
        {
            // Returns a deep copy through IClone, so changes to the copy do not affect the
            // original; a geometry that is not IClone throws.
            IClone pCopyGeoMetry = PGeoMetry as IClone;
            IGeometry pTemporaryGeometry = (pCopyGeoMetry.Clone() as IGeometry);
            return pTemporaryGeometry;
        }


        //将环集合转换为面
        public IGeometry CreatePolygonfromRing(IRing ExRing)
        {
            // Builds a new polygon holding the ring's segments, giving a one-ring polygon that
            // topological operators accept.
            ISegmentCollection pExSegs = ExRing as ISegmentCollection;
            IPolygon pPolygon = new PolygonClass();
            ISegmentCollection pPolygonSegs = pPolygon as ISegmentCollection;
            pPolygonSegs.AddSegmentCollection(pExSegs);
            return pPolygon;
        }

        /// <summary>
        /// 构造几何图形
        /// </summary>
        /// <param name="streamReader"></param>
        /// <param name="factory"></param>
        /// <param name="geotype"></param>
        /// <param name="dictopoline"></param>
       public IGeometry GetGeo(FileStream streamReader, IGeometryFactory3 factory, GeoTypeEnum geotype, Dictionary<long, VCTIDXEntity> dictopoline)
        {
            // Reads the geometry body at the current stream position with the reader that matches
            // the type; annotation and other types produce no bytes and therefore a null result.
            string LastPSM = string.Empty;
            byte[] buffer = null;
            switch (geotype)
            {

                case GeoTypeEnum.POINT:
                    buffer = GetGeoPointByte(streamReader);
                    break;
                case GeoTypeEnum.LINE:
                    buffer = GetGeoLineByte(streamReader);
                    break;
                case GeoTypeEnum.POLYGON:
                    buffer = GetGeoPolygonByte(streamReader, dictopoline);
                    break;
                default:
                    break;
            }
            //构造几何图形
            if (buffer==null)
            {
                return null;
            }
            IGeometry geo = ConvertWKBToGeometry(factory, buffer);
            // A polygon whose computed area comes out negative has its ring orientation reversed,
            // so stored polygons end up with a non-negative area.
            if (geo!=null&&!geo.IsEmpty&&geo.GeometryType == esriGeometryType.esriGeometryPolygon && (geo as IArea).Area<0) {
                IPolygon polygon= geo as IPolygon;
                polygon.ReverseOrientation();
            }

            

            return geo;

        }


        /// <summary>
        /// 得到几何图形
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="wkb"></param>
        /// <returns></returns>
        public IGeometry ConvertWKBToGeometry( IGeometryFactory3 factory, byte[] wkb)
        {
            IGeometry geometry;

            int byteCount;
            // Parses the WKB bytes into a geometry; the count of bytes consumed is not used.
            factory.CreateGeometryFromWkbVariant(wkb, out geometry, out byteCount);
            return geometry;


        }

        /// <summary>
        /// 获取点的几何数据,数值如[1][//GEOTYPE]/~1[|n/m][//GEOSEPARATE][//TEXTRESTICT]/~2&~3&
        ///1：几何图形点个数； 2：几何类型 ；3： 几何类型编码 4：点坐标点&高程点&Z向收束点，各坐标之间以“,”分隔，
        ///最后一个坐标后无逗号标记；当一行记录写不下，则换行连续写，但只一行不能写多个点坐标
        /// </summary>
        /// <param name="streamReader"></param>
        public byte[] GetGeoPointByte(FileStream streamReader)
        {
            // Collects the first three non-blank lines of a point body; when the line "0" ends the
            // body, the third of them is split on commas and its first two values become X and Y.
            // Extra lines are ignored, a body with fewer than three lines before "0" fails on the
            // null entry, and reaching POINTEND first returns null.
            string[] geo = new string[3];
            int i = 0;
            string text = string.Empty;
            long position = streamReader.Position;
            text = VCTIndexHelper.ReadLine(streamReader).Trim();
            while (!text.Equals("POINTEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(text))
                        continue;

                    if (text == "0")
                    {
                        //只获取第一个点
                        string[] splits = geo[2].Split(',');
                        ArrayList pByteArray = new ArrayList();
                        pByteArray.Add((byte)WKBByteOrder.wkbNDR);
                        // WKB point layout: one byte-order byte, a 4-byte type code, then X and Y
                        // as 8-byte doubles, 21 bytes in all.
                        pByteArray.AddRange(System.BitConverter.GetBytes((uint)WKBGeometryType.wkbPoint));//点的类型
                        pByteArray.AddRange(System.BitConverter.GetBytes(Double.Parse(splits[0])));
                        pByteArray.AddRange(System.BitConverter.GetBytes(Double.Parse(splits[1])));
                        return (byte[])pByteArray.ToArray(typeof(byte));
                    }

                    if (i < 3)
                    {
                        geo[i] = text;
                    }
                    i++;
                }
                finally
                {
                    position = streamReader.Position;
                    text = VCTIndexHelper.ReadLine(streamReader).Trim();
                }


            }
            return null;
        }

        /// <summary>
        /// 得到几何图形的Byte
        /// </summary>
        /// <param name="streamReader"></param>
        public byte[] GetGeoLineByte(FileStream streamReader)
        {
            // Builds a WKB line string from the coordinate lines of a line body. Lines with fewer
            // than two comma-separated parts are skipped, and only X and Y are kept from each row.
            List<string> geolist = GetGeoLineList(streamReader);
            if (geolist != null && geolist.Count > 0)
            {
                ArrayList TemByteArray = new ArrayList();
                foreach (var row in geolist)
                {
                    string[] splits = row.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (splits.Length < 2)
                    {
                        continue;
                    }
                    TemByteArray.AddRange(System.BitConverter.GetBytes(Double.Parse(splits[0])));
                    TemByteArray.AddRange(System.BitConverter.GetBytes(Double.Parse(splits[1])));
                }
                ArrayList pByteArray = new ArrayList();
                pByteArray.Add((byte)WKBByteOrder.wkbNDR);
                pByteArray.AddRange(System.BitConverter.GetBytes((uint)WKBGeometryType.wkbLineString));//线的类型
                // Each point adds two 8-byte doubles, so dividing the byte count by 16 gives the
                // point count; three points give 48 bytes and a count of 3, written as a 4-byte
                // integer before the coordinates.
                pByteArray.AddRange(System.BitConverter.GetBytes(TemByteArray.Count / 16));
                pByteArray.AddRange(TemByteArray);
                //创建线几何图形
                return (byte[])pByteArray.ToArray(typeof(byte));
            }
            return null;
        }

        /// <summary>
        /// 得到几何图形的List
        /// </summary>
        /// <param name="streamReader"></param>
        public List<string> GetGeoLineList(FileStream streamReader)
        {
            // Returns the raw coordinate lines of a line body. The first five non-blank lines are
            // header lines and are skipped; from then on, lines with at least two comma-separated
            // parts are kept. A "0" line ends the body and returns the list, which may be empty.
            int i = 0;
            string text = string.Empty;
            text = VCTIndexHelper.ReadLine(streamReader).Trim();
            List<string> geolines = new List<string>();
            while (!text.Equals("LINEEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(text))
                        continue;
                    if (text == "0")
                    {
                        return geolines;
                    }

                    // Blank lines hit continue before i++, so they do not count towards the five
                    // header lines.
                    if (i > 4)
                    {
                        string[] splits = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length < 2)
                        {
                            continue;
                        }
                        geolines.Add(text);
                    }
                     
                    i++;
                }
                finally
                {
                    text = VCTIndexHelper.ReadLine(streamReader).Trim();
                }


            }

            // Reaching LINEEND before a "0" line gives null, which callers treat like an empty
            // line.
            return null;
        }

        /// <summary>
        /// Builds a WKB polygon from a polygon body that lists arc references instead of
        /// coordinates. After five header lines, each comma-separated integer is an arc identifier
        /// whose sign gives its direction, and a 0 starts a new ring. Coordinates are read from
        /// each arc's own line body, found through the TopoArcs map.
        /// </summary>
        public byte[] GetGeoPolygonByte(FileStream streamReader, Dictionary<long, VCTIDXEntity> dictopoline)
        {
            int i = 0;
            string text = string.Empty;
            long position = streamReader.Position;
            text = VCTIndexHelper.ReadLine(streamReader).Trim();
            List<List<int>> listlistPSM = new List<List<int>>();
            
            List<ArrayList > resultlist   = new List<ArrayList>();
            while (!text.Equals("POLYGONEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        continue;
                    }
                    

                    // The "0" line ends the body; with no arc references at all there is nothing
                    // to build and null is returned.
                    if (text == "0")
                    {
                        if (listlistPSM.Count == 0)
                        {
                            return null;
                        }
                        byte[] buffer = new byte[256];
                        //多个环线
                        foreach (var lisrPSM in listlistPSM)
                        {

                            //插值控制,避免同样的坐标连续出现
                            double[] oldxy = new double[] { double.MinValue, double.MinValue };
                            // The coordinate bytes of one ring. oldxy carries across arcs within
                            // the ring, so the shared end point of consecutive arcs is written
                            // once: if one arc ends at (10,20) and the next starts at (10,20), the
                            // second copy is dropped.
                            ArrayList TemByteArray = new ArrayList();
                            foreach (var psm in lisrPSM)
                            {
                                // The map is keyed by unsigned identifiers; references to arcs
                                // missing from the map are skipped, which leaves a gap in the
                                // ring.
                                int bsm = Math.Abs(psm);
                                if (dictopoline.ContainsKey(bsm))
                                {
                                    //位置
                                    streamReader.Position = dictopoline[bsm].ShapePosition;
                                     // The arc's first two lines (identifier and code) are read as
                                     // in InsertDataPointAndLine; an arc whose identifier line
                                     // does not match is skipped.
                                     List<string> linelist = ReadLine(streamReader, buffer, 2);
                                     if (!(linelist != null && linelist.Count == 2) || linelist[0] != (bsm.ToString()))
                                     {
                                         continue;
                                     }
                                    
                                    List<string> geolist = GetGeoLineList(streamReader);

                                    if (geolist != null && geolist.Count > 0)
                                    {
                                        //如果PSM小于0，表示坐标需要反序，之前记录的都是正的值
                                        if (psm < 0)
                                        {
                                            // A negative reference means the arc is walked
                                            // backwards, so its coordinate lines are reversed
                                            // before use.
                                            geolist.Reverse();
                                        }
                                         
                                        foreach (var row in geolist)
                                        {
                                            string[] splits = row.Split(new char[] { ',' });
                                            // Only the first two comma fields are used; unlike the
                                            // line reader, empty fields are not removed, so a row
                                            // with a leading comma fails to parse. Consecutive
                                            // identical points are dropped.
                                            double x = Double.Parse(splits[0]);
                                            double y = Double.Parse(splits[1]);
                                            //插值控制
                                            if (oldxy[0] == x && oldxy[1] == y)
                                            {
                                                continue;
                                            }

                                            oldxy[0] = x;
                                            oldxy[1] = y;

                                            TemByteArray.AddRange(System.BitConverter.GetBytes(x));
                                            TemByteArray.AddRange(System.BitConverter.GetBytes(y));
                                        }
                                    }
                                }
                            }

                            // Fewer than 48 bytes means fewer than three points, which cannot form
                            // a ring, so that ring is dropped; empty ring lists produced by
                            // separators are dropped the same way.
                            if (TemByteArray.Count < 48)
                            {
                                continue;
                            }
                            resultlist.Add(TemByteArray);

                        }

                        if (resultlist.Count>0)
                        {
                            ArrayList pByteArray = new ArrayList();
                            pByteArray.Add((byte)WKBByteOrder.wkbNDR);
                            pByteArray.AddRange(System.BitConverter.GetBytes((uint)WKBGeometryType.wkbPolygon));//面的类型
                            // WKB polygon layout: byte order, type code, ring count, then for each
                            // ring its point count followed by its coordinates; rings keep the
                            // order in which they were listed.
                            pByteArray.AddRange(System.BitConverter.GetBytes(resultlist.Count));

                            foreach (var pt in resultlist)
                            {
                                // Point count per ring is its byte count divided by 16; a ring of
                                // 5 points holds 80 bytes.
                                pByteArray.AddRange(System.BitConverter.GetBytes(pt.Count / 16));
                                pByteArray.AddRange(pt);
                            }
                            
                            return (byte[])pByteArray.ToArray(typeof(byte));
                        }
                        
                        break;

                    }

                    // From the sixth non-blank line on, lines hold arc references; for example
                    // "3,-7,0,9" puts 3 and -7 in the current ring and starts a new ring holding
                    // 9.
                    if (i > 4)
                    {
                        string[] splits = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var itm in splits)
                        {
                            // int.Parse throws on anything that is not an integer. A nonzero value
                            // goes into the last ring, creating the first ring if none exists yet;
                            // a zero appends a new empty ring.
                            int psm = int.Parse(itm);
                            if (psm != 0)
                            {
                                if (listlistPSM.Count==0)
                                {
                                    listlistPSM.Add(new List<int>());
                                }
                                listlistPSM[listlistPSM.Count-1].Add(psm);
                            }
                            else
                            {
                                listlistPSM.Add(new List<int>());
                            }
                        }
                    }

                    i++;
                }
                finally
                {
                    position = streamReader.Position;
                    text = VCTIndexHelper.ReadLine(streamReader).Trim();
                }


            }
            return null;

        }

        /// <summary>
        /// 正则
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string RegexReplace(string str)
        {
            // Replaces every tab character with a CR LF pair; used on annotation text and varchar
            // values so embedded tabs become line breaks.
            return Regex.Replace(str, "\\t", "\r\n");
        }

        /// <summary>
        ///获取注记
        /// </summary>
        /// <param name="streamReader"></param>
        /// <param name="factory"></param>
        /// <returns></returns>
        public IElement GetAnnotation(FileStream streamReader, IGeometryFactory3 factory, Dictionary<string, long> dicConstant, Dictionary<string, long> dicRelationtable, Dictionary<string, long> dicRepresentation)
        {
            // Builds a text element from an annotation body plus its style representation. The
            // POINT entry holds X, Y and a rotation in radians, separated by commas, and ZJNR
            // holds the text.
            Dictionary<string, string> dicannoation = GetAnnoationDIC(streamReader, dicConstant, dicRelationtable, dicRepresentation);

            if (dicannoation.Count < 2)
            {
                return null;
            }
            string[] geo = dicannoation["POINT"].ToString().Split(new char[] { ',' });
            ArrayList pByteArray = new ArrayList();
            pByteArray.Add((byte)WKBByteOrder.wkbNDR);
            pByteArray.AddRange(System.BitConverter.GetBytes((uint)WKBGeometryType.wkbPoint));//只有一个点（文字注记）
            pByteArray.AddRange(System.BitConverter.GetBytes(Double.Parse(geo[0])));
            pByteArray.AddRange(System.BitConverter.GetBytes(Double.Parse(geo[1])));


            ITextElement pTextEle = new TextElementClass();
            pTextEle.ScaleText = true;
            // The third POINT value is an angle in radians, which GetTextElement converts to
            // degrees for the symbol.
            pTextEle.Symbol = GetTextElement(dicannoation, double.Parse(geo[2]));
            pTextEle.Text = RegexReplace( dicannoation["ZJNR"]);
            IElement pTextele = pTextEle as IElement;
            pTextele.Geometry = ConvertWKBToGeometry(factory, (byte[])pByteArray.ToArray(typeof(byte)));
            return pTextele;
        }

        /// <summary>
        ///获取注记
        /// </summary>
        /// <param name="streamReader"></param>
        /// <param name="factory"></param>
        /// <param name="ColumnNameList"></param>
        /// <param name="ColumnValueArry"></param>
        /// <returns></returns>
        public IElement GetAnnotation(FileStream streamReader, IGeometryFactory3 factory, List<VctColumnItem> ColumnNameList, string[] ColumnValueArry)
        {
            // Builds a text element from attribute columns instead of the geometry body: each
            // non-empty value is stored under its column name after '&' is turned into ','. Two
            // columns with the same name make Add throw.
            Dictionary<string, string> dic = new Dictionary<string, string>();


            for (int i = 0; i < ColumnNameList.Count; i++)
            {
                if (string.IsNullOrEmpty(ColumnValueArry[i]))
                {
                    continue;
                }

                ColumnValueArry[i] = GetReplaceDH(ColumnValueArry[i]);
                dic.Add(ColumnNameList[i].ColumnName, ColumnValueArry[i]);
            }

            ArrayList pByteArray = new ArrayList();
            pByteArray.Add((byte)WKBByteOrder.wkbNDR);
            pByteArray.AddRange(System.BitConverter.GetBytes((uint)WKBGeometryType.wkbPoint));//只有一个点（文字注记）
            // ZJDZXJXZB and ZJDZXJYZB give the anchor point's X and Y; if either value is empty or
            // its column is missing, the dictionary lookup throws.
            pByteArray.AddRange(System.BitConverter.GetBytes(Double.Parse(dic["ZJDZXJXZB"])));
            pByteArray.AddRange(System.BitConverter.GetBytes(Double.Parse(dic["ZJDZXJYZB"])));


            ITextElement pTextEle = new TextElementClass();
            // ZJFX is a rotation in radians, defaulting to "0"; for example 0.5236 becomes about
            // 30 degrees in GetTextElement2. A missing ZJNR leaves the element without text.
            string fx = dic.ContainsKey("ZJFX") ? dic["ZJFX"] : "0";
            pTextEle.Symbol = GetTextElement2(dic, double.Parse(fx));
            if (dic.ContainsKey("ZJNR"))
            {
                pTextEle.Text = RegexReplace(dic["ZJNR"]);

            }

            IElement pTextele = pTextEle as IElement;
            pTextele.Geometry = ConvertWKBToGeometry(factory, (byte[])pByteArray.ToArray(typeof(byte)));
            return pTextele;
        }

        /// <summary>
        /// 获取文本符号化
        /// </summary>
        /// <param name="dicannoation"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public ITextSymbol GetTextElement(Dictionary<string, string> dicannoation, double angle)
        {

            // Height, width and spacing default to 2.5, 2.5 and 0; only the height reaches the
            // symbol, as its size. float.TryParse sets its output to 0 when parsing fails, so a
            // malformed ANNOHEIGHT gives size 0 rather than the default.
            float[] annosz = new float[3];
            annosz[0] = 2.5f;
            annosz[1] = 2.5f;
            annosz[2] = 0.0f;

            if (dicannoation.ContainsKey("ANNOHEIGHT"))
            {
                float.TryParse(dicannoation["ANNOHEIGHT"], out annosz[0]);
            }
            //ANNOWIDTH
            if (dicannoation.ContainsKey("ANNOWIDTH"))
            {
                float.TryParse(dicannoation["ANNOWIDTH"], out annosz[1]);
            }
            //SPACE
            if (dicannoation.ContainsKey("SPACE"))
            {
                float.TryParse(dicannoation["SPACE"], out annosz[2]);
            }

            //COLOR
            string[] sz = null;
            string fontname = string.Empty;
            if (dicannoation.ContainsKey("FONT"))
            {
                fontname = dicannoation["FONT"];
            }
            else
            {
                fontname = "宋体";
            }

            if (dicannoation.ContainsKey("COLOR"))
            {
                sz = dicannoation["COLOR"].Split(new char[] { ',' });
            }

            // COLOR must be "r,g,b"; with fewer than three parts the color falls back to black,
            // while non-numeric parts make int.Parse throw below.
            if (sz == null || sz.Length < 3)
            {
                sz = new string[] { "0", "0", "0" };
            }
            int ANNOWEIGHT = 0;
            if (dicannoation.ContainsKey("ANNOWEIGHT"))
            {
                int.TryParse(dicannoation["ANNOWEIGHT"], out ANNOWEIGHT);
            }

            int ANNOSTYLE = 0;
            if (dicannoation.ContainsKey("ANNOSTYLE"))
            {
                int.TryParse(dicannoation["ANNOSTYLE"], out ANNOSTYLE);
            }

            //ANNOSTRIKE
            int ANNOSTRIKE = 0;
            if (dicannoation.ContainsKey("ANNOSTRIKE"))
            {
                int.TryParse(dicannoation["ANNOSTRIKE"], out ANNOSTRIKE);
            }


            //UNDERLINE
            int UNDERLINE = 0;
            if (dicannoation.ContainsKey("UNDERLINE"))
            {
                int.TryParse(dicannoation["UNDERLINE"], out UNDERLINE);
            }

            //ALIGNMENT
            string ALIGNMENT = string.Empty;
            if (dicannoation.ContainsKey("ALIGNMENT"))
            {
                ALIGNMENT = dicannoation["ALIGNMENT"];
            }

            // ALIGNMENT is two letters, horizontal then vertical; anything not exactly two
            // characters long becomes "LC". For example "CB" gives centred text aligned at its
            // bottom, and unknown letters fall back to left and centre.
            if (string.IsNullOrEmpty(ALIGNMENT) || ALIGNMENT.Length != 2)
            {
                ALIGNMENT = "LC";
            }
            ITextSymbol pTextSymbol = new TextSymbolClass();
            pTextSymbol.Color = ColorCustom(int.Parse(sz[0]), int.Parse(sz[1]), int.Parse(sz[2]));
            //获取字体，斜体，下划线
            stdole.IFontDisp pFontDisp = GetIFontDisp(UNDERLINE > 0, fontname);
            // Weights above 400 count as bold, 400 being the usual normal font weight; any
            // positive style makes the font italic and any positive strike value adds
            // strikethrough.
            pFontDisp.Bold = ANNOWEIGHT > 400;
            pFontDisp.Italic = ANNOSTYLE > 0;
            pFontDisp.Strikethrough = ANNOSTRIKE > 0;
            // The angle arrives in radians and is stored in degrees: 1.5708 becomes about 90.
            pTextSymbol.Font = pFontDisp;
            //旋转角度
            pTextSymbol.Angle = (180 / Math.PI) * angle;
            pTextSymbol.Size = Convert.ToDouble(annosz[0]);
            //垂直对齐和水平对齐
            #region

            //水平对齐
            switch (ALIGNMENT.Substring(0, 1))
            {
                case "L":
                    pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHALeft;
                    break;
                case "C":
                    pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHACenter;
                    break;
                case "R":
                    pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHARight;
                    break;
                default:
                    //默认为左对齐
                    pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHALeft;
                    break;
            }
            //垂直对齐
            switch (ALIGNMENT.Substring(1))
            {
                case "T":
                    pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVATop;
                    break;
                case "C":
                    pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVACenter;
                    break;
                case "B":
                    pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVABottom;
                    break;
                default:
                    pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVACenter;
                    break;
            }
            #endregion

            return pTextSymbol;
        }


        /// <summary>
        /// 获取文本注记
        /// </summary>
        /// <param name="dicannoation"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public ITextSymbol GetTextElement2(Dictionary<string, string> dicannoation, double angle)
        {
            // Same symbol construction as GetTextElement but with the attribute column keys used
            // by annotation records: BS for size, ZT font, YS color, XZ weight and XHX underline.
            // KD and JG are parsed but not used, and a failed parse of BS gives size 0.
            float[] annosz = new float[3];
            annosz[0] = 2.5f;
            annosz[1] = 2.5f;
            annosz[2] = 0.0f;

            if (dicannoation.ContainsKey("BS"))
            {
                float.TryParse(dicannoation["BS"], out annosz[0]);
            }
            //ANNOWIDTH
            if (dicannoation.ContainsKey("KD"))
            {
                float.TryParse(dicannoation["KD"], out annosz[1]);
            }
            //SPACE
            if (dicannoation.ContainsKey("JG"))
            {
                float.TryParse(dicannoation["JG"], out annosz[2]);
            }

            //COLOR
            string[] sz = null;
            string fontname = string.Empty;
            if (dicannoation.ContainsKey("ZT"))
            {
                fontname = dicannoation["ZT"];
            }
            else
            {
                fontname = "宋体";
            }

            if (dicannoation.ContainsKey("YS"))
            {
                sz = dicannoation["YS"].Split(new char[] { ',' });
            }

            if (sz == null || sz.Length < 3)
            {
                sz = new string[] { "0", "0", "0" };
            }
            int ANNOWEIGHT = 0;
            if (dicannoation.ContainsKey("XZ"))
            {
                int.TryParse(dicannoation["XZ"], out ANNOWEIGHT);
            }

            int ANNOSTYLE = 0;
            if (dicannoation.ContainsKey("XHX"))
            {
                int.TryParse(dicannoation["XHX"], out ANNOSTYLE);
            }

            ITextSymbol pTextSymbol = new TextSymbolClass();
            // YS must hold "r,g,b"; fewer than three parts give black and non-numeric parts throw.
            pTextSymbol.Color = ColorCustom(int.Parse(sz[0]), int.Parse(sz[1]), int.Parse(sz[2]));
            //获取字体，下划线
            stdole.IFontDisp pFontDisp = GetIFontDisp(ANNOSTYLE > 0, fontname);
            pFontDisp.Bold = ANNOWEIGHT > 400;
            pTextSymbol.Font = pFontDisp;
            //旋转角度
            pTextSymbol.Angle = (180 / Math.PI) * angle;
            pTextSymbol.Size = Convert.ToDouble(annosz[0]);
            //垂直对齐和水平对齐
            #region

            #region 数据转换时的对齐方式
            pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHALeft;
            pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVABaseline;

            #endregion


            #region 还原对文本所需的对齐方式
            // These assignments override the left/baseline pair set just above, so the text ends
            // up centred both horizontally and vertically on its anchor point.
            pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHACenter;

            pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVACenter;

            #endregion

            #endregion

            return pTextSymbol;
        }

        #region 辅助方法
        /// <summary>
        /// 获取字体
        /// </summary>
        /// <param name="underline"></param>
        /// <param name="fontname"></param>
        /// <returns></returns>
        public stdole.IFontDisp GetIFontDisp(bool underline, string fontname)
        {

            // Creates a standard OLE font with the given name and underline; bold and other flags
            // are set by the callers.
            stdole.IFontDisp pFontDisp = new stdole.StdFontClass() as stdole.IFontDisp;
            pFontDisp.Name = fontname;
            pFontDisp.Underline = underline;
            return pFontDisp;

        }

        /// <summary>
        /// Builds an RGB color from three components; values are passed through unchecked.
        /// </summary>
        private IRgbColor ColorCustom(int r, int g, int b)
        {
            IRgbColor color = new RgbColorClass();
            color.Red = r;
            color.Blue = b;
            color.Green = g;
            return color;
        }

        /// <summary>
        /// 获取注记，这个字段放到属性里面了
        ///return  dicannoation["POINT"];
        /// </summary>
        /// <param name="streamReader"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetAnnoationDIC(FileStream streamReader)
        {
            // Reads an annotation body: its first four non-blank lines are kept, and at the "0"
            // line the third becomes ZJNR and the fourth POINT. Fewer than four lines give null
            // values, and reaching ANNOTATIONEND first returns null.
            string[] geo = new string[4];
            int i = 0;
            string text = string.Empty;
            text = VCTIndexHelper.ReadLine(streamReader).Trim();
            while (!text.Equals("ANNOTATIONEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(text))
                        continue;
                    if (text == "0")
                    {
                        Dictionary<string, string> reslut = new Dictionary<string, string>();
                        reslut.Add("ZJNR", geo[2]);
                        reslut.Add("POINT", geo[3]);
                        return reslut;
                    }
                    if (i < 4)
                    {
                        geo[i] = text;
                    }
                    i++;
                }
                finally
                {
                    text = VCTIndexHelper.ReadLine(streamReader).Trim();
                }


            }
            return null;
        }

        /// <summary>
        /// 获取注记，这个字段放到属性里面了
        ///  return dicannoation;
        /// </summary>
        /// <param name="streamReader"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetAnnoationDIC(FileStream streamReader, Dictionary<string, long> dicConstant, Dictionary<string, long> dicRelationtable, Dictionary<string, long> dicRepresentation)
        {
            // Like the one-argument overload, but when the first body line names a style
            // representation, its key/value pairs are added as well, after resolving constants and
            // lookup tables through the offsets recorded in the three dictionaries.
            string[] geo = new string[4];
            int i = 0;
            string text = string.Empty;
            text = VCTIndexHelper.ReadLine(streamReader).Trim();
            while (!text.Equals("ANNOTATIONEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(text))
                        continue;
                    if (text == "0")
                    {
                        //返回dicannoation;
                        Dictionary<string, string> dicannoation = new Dictionary<string, string>();
                        dicannoation.Add("ZJNR", geo[2]);
                        dicannoation.Add("POINT", geo[3]);

                        // The first body line is used as the representation key; its stored offset
                        // points at that key's own line, which GetStyleRepresentationList checks
                        // first.
                        if (dicRepresentation.ContainsKey(geo[0]))
                        {
                            i = 0;
                            streamReader.Position = dicRepresentation[geo[0]];
                            List<StyleRepresentationEntity> stylelist = GetStyleRepresentationList(streamReader, geo[0]);

                            // Values written as $(NAME) refer to constants. For "$(C1)" the name
                            // C1 is looked up, its line "C1,12" is read, and the value becomes
                            // "12". Unknown names keep their $(...) text.
                            if (dicConstant.Count > 0 && stylelist.Where(x => x.Value.IndexOf("$(") == 0 && x.Value.LastIndexOf(")") == x.Value.Length - 1).Count() > 0)
                            {
                                var cons = stylelist.Where(x => x.Value.IndexOf("$(") == 0 && x.Value.LastIndexOf(")") == x.Value.Length - 1).ToList();

                                foreach (var item in cons)
                                {
                                    string constr = item.Value.Substring(2);
                                    constr = constr.Substring(0, constr.Length - 1);
                                    if (dicConstant.ContainsKey(constr))
                                    {
                                        streamReader.Position = dicConstant[constr];
                                        text = VCTIndexHelper.ReadLine(streamReader).Trim();
                                        if (text.IndexOf(',') > 0)
                                        {
                                            item.Value = text.Substring(text.IndexOf(',') + 1);
                                        }
                                    }
                                }
                            }

                            #region 查表部分
                            // Entries with a third field are looked up in another representation
                            // block: the key line and the following line are skipped, then
                            // "value,real" lines are scanned until "0", and the first line whose
                            // value matches replaces the entry's value with its real value.
                            if (stylelist.Where(x => !string.IsNullOrEmpty(x.ValueToBSM)).Count() > 0)
                            {
                                var charelist = stylelist.Where(x => !string.IsNullOrEmpty(x.ValueToBSM)).ToList();
                                foreach (var item in charelist)
                                {
                                    if (dicRepresentation.ContainsKey(item.ValueToBSM))
                                    {
                                        streamReader.Position = dicRepresentation[item.ValueToBSM];
                                        //读二行
                                        text = VCTIndexHelper.ReadLine(streamReader).Trim();
                                        text = VCTIndexHelper.ReadLine(streamReader).Trim();
                                        // The scan also continues past empty lines; when no line
                                        // matches, the value stays as it was.
                                        while (string.IsNullOrEmpty(text) || text != "0")
                                        {
                                            string[] valueandrealvalue = text.Split(new char[] { ',' });

                                            if (valueandrealvalue.Length > 1 && valueandrealvalue[0] == item.Value)
                                            {
                                                item.Value = valueandrealvalue[1];
                                                break;
                                            }
                                            text = VCTIndexHelper.ReadLine(streamReader).Trim();
                                        }


                                    }
                                }



                            }

                            #endregion

                            // Style keys are added only when not already present, so ZJNR and
                            // POINT from the body cannot be overwritten by a style entry of the
                            // same name.
                            if (stylelist.Count > 0)
                            {
                                foreach (var s in stylelist)
                                {
                                    if (!dicannoation.ContainsKey(s.Key))
                                    {
                                        dicannoation.Add(s.Key, s.Value);
                                    }
                                }
                            }


                        }


                        return dicannoation;

                    }
                    if (i < 4)
                    {
                        geo[i] = text;
                    }
                    i++;
                }
                finally
                {
                    text = VCTIndexHelper.ReadLine(streamReader).Trim();
                }
            }
            return null;
        }

        private List<StyleRepresentationEntity> GetStyleRepresentationList(FileStream streamReader, string stylebsm)
        {
            // Reads one representation block from the current position. The first non-blank line
            // must equal stylebsm, or an empty list is returned; the second line is skipped, and
            // each later line "key,value[,lookup]" becomes an entry. Reading stops at "0" or
            // REPRESENTATIONEND.
            List<StyleRepresentationEntity> stylelist = new List<StyleRepresentationEntity>();
            int i = 0;
            string text = string.Empty;

            text = VCTIndexHelper.ReadLine(streamReader).Trim();
            while (!text.Equals("REPRESENTATIONEND", StringComparison.CurrentCultureIgnoreCase))
            {

                try
                {
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        continue;
                    }
                    if (text == "0")
                    {
                        break;
                    }
                    if (i == 0)
                    {
                        if (text != stylebsm)
                        {
                            break;
                        }
                    }
                    // Entries with only a key keep a null Value, which the constant check in
                    // GetAnnoationDIC would then fail on.
                    if (i > 1)
                    {
                        StyleRepresentationEntity stylerepentity = new StyleRepresentationEntity();

                        string[] strs = text.Split(new char[] { ',' });
                        stylerepentity.Key = strs[0];
                        if (strs.Length > 1)
                        {
                            stylerepentity.Value = strs[1];
                        }
                        if (strs.Length > 2)
                        {
                            stylerepentity.ValueToBSM = strs[2];
                        }

                        stylelist.Add(stylerepentity);

                    }
                    i++;
                }
                finally
                {
                    text = VCTIndexHelper.ReadLine(streamReader).Trim();
                }

            }

            return stylelist;
        }

        public void SetVarcharValueToDic(System.IO.FileStream stream, Dictionary<long, VctPositionEntity> dicvarchar, string Separator)
        {
            try
            {
                // Records where each variable-length string lies in the file without reading its
                // text. A block is an integer key line, one or more content lines, and a line
                // equal to the separator. The entry spans from the start of the first content line
                // to the start of the separator line, so multi-line values keep their line breaks.
                int i = 0;
                string text = string.Empty;
                long beginposition = 0;
                int key = 0;
                long position = stream.Position;
                text = VCTIndexHelper.ReadLine(stream).Trim();
                while (!text.Equals("VARCHAREND", StringComparison.CurrentCultureIgnoreCase))
                {
                    try
                    {

                        if (string.IsNullOrWhiteSpace(text))
                            continue;
                        //字段值的索引
                        if (i == 0)
                        {
                            key = int.Parse(text);
                        }
                        // position always holds the start offset of the current line because the
                        // finally block saves it before each read; on the first content line it
                        // becomes the value's start.
                        if (i == 1)
                        {
                            beginposition = position;
                        }
                        //遇到结束标记，字段长度不确定,但是位置是连续的
                        if (text.Equals(Separator, StringComparison.CurrentCultureIgnoreCase))
                        {

                            // Example: key 5 whose content starts at offset 103, with the
                            // separator line starting at 130, is stored as [103, 130), 27 bytes. A
                            // repeated key makes Add throw, and a non-numeric key line makes
                            // int.Parse throw.
                            VctPositionEntity vctposition = new VctPositionEntity();
                            vctposition.BeginPosition = beginposition;
                            vctposition.EndPostion = position;
                            dicvarchar.Add(key, vctposition);
                            //回归
                            i = 0;
                            // Resetting the counter and skipping i++ makes the next non-blank line
                            // the next key.
                            continue;
                        }
                        i++;
                    }
                    finally
                    {
                        position = stream.Position;
                        text = VCTIndexHelper.ReadLine(stream).Trim();
                    }

                }
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        public void SetConstantValueToDic(FileStream stream, Dictionary<string, long> dicConstant)
        {
            string text = string.Empty;
            string key = string.Empty;

            // Records, for each "key,..." line of the constants section, the offset at which that
            // line starts; GetAnnoationDIC later seeks there and takes the text after the first
            // comma. Lines without a comma after the first character are ignored, and only the
            // first occurrence of a key is kept.
            long position = stream.Position;
            text = VCTIndexHelper.ReadLine(stream).Trim();
            while (!text.Equals("CONSTANTEND", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(text))
                        continue;
                    if (text.IndexOf(',') > 0)
                    {
                        key = text.Substring(0, text.IndexOf(','));

                        if (!dicConstant.ContainsKey(key))
                        {
                            dicConstant.Add(key, position);
                        }
                    }

                }
                finally
                {
                    position = stream.Position;
                    text = VCTIndexHelper.ReadLine(stream).Trim();
                }
            }
        }

        public void SetRelationtableOrRepresentationValueToDic(FileStream stream, Dictionary<string, long> dic, string endstr)
        {
            string text = string.Empty;
            string key = string.Empty;

            // Records the start offset of each block's first line, which is its key; a "0" line
            // ends the block, so the next non-blank line is taken as a new key. Keys seen before
            // keep their first offset, and reading stops at endstr.
            long position = stream.Position;
            text = VCTIndexHelper.ReadLine(stream).Trim();
            while (!text.Equals(endstr, StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(text))
                        continue;
                    if (string.IsNullOrEmpty(key))
                    {
                        key = text;
                        if (!dic.ContainsKey(key))
                        {
                            dic.Add(key, position);
                        }
                    }
                    else if (text == "0")
                    {
                        key = string.Empty;
                    }

                }
                finally
                {
                    position = stream.Position;
                    text = VCTIndexHelper.ReadLine(stream).Trim();
                }
            }
        }



        public string GetprjStr(VctVectorData vctdata)
        {
            // Builds an ESRI WKT projected coordinate system from the header. Spheroid is read as
            // "name,semi-major axis,third value", and Parameters as central meridian, scale, false
            // easting, false northing, then two values used only in the name. Latitude of origin
            // is fixed at 0.0.
            string spatialRef = "PROJCS['{0}',GEOGCS['GCS_China_Geodetic_Coordinate_System_2000',DATUM['D_China_2000',SPHEROID['{1}',{2},{3}]],PRIMEM['{4}',0.0],UNIT['Degree',0.0174532925199433]],PROJECTION['{5}'],PARAMETER['False_Easting',{6}],PARAMETER['False_Northing',{7}],PARAMETER['Central_Meridian',{8}],PARAMETER['Scale_Factor',{9}],PARAMETER['Latitude_Of_Origin',{10}],UNIT['Meter',1.0]]";
            string _Spheroid = vctdata.VctHead.Spheroid.Split(new char[] { ',' })[0];

            // The name joins the spheroid name with parameters 4 and 5: spheroid S with p4 and p5
            // gives "S_p4_Degree_GK_Zone_p5". Headers with fewer than six parameters or three
            // spheroid parts throw an index error.
            string _Name = vctdata.VctHead.Spheroid.Split(new char[] { ',' })[0] + "_" + vctdata.VctHead.Parameters.Split(new char[] { ',' })[4] + "_Degree_GK_Zone_" + vctdata.VctHead.Parameters.Split(new char[] { ',' })[5];
            string _Radius = vctdata.VctHead.Spheroid.Split(new char[] { ',' })[1];
            string _Flattening = vctdata.VctHead.Spheroid.Split(new char[] { ',' })[2];
            string _PrimeMeridian = vctdata.VctHead.PrimeMeridian;
            string _Projection = vctdata.VctHead.Projection;

            string flse_e = vctdata.VctHead.Parameters.Split(new char[] { ',' })[2];
            string flse_n = vctdata.VctHead.Parameters.Split(new char[] { ',' })[3];
            string _Meridian = vctdata.VctHead.Parameters.Split(new char[] { ',' })[0];
            string _Scale = vctdata.VctHead.Parameters.Split(new char[] { ',' })[1];
            string _ShiftY = "0.0";
            // Spheroid names starting with CGCS use the fixed China 2000 geographic system and
            // datum names; any other spheroid name is reused as the geographic, datum and spheroid
            // name.
            if (_Spheroid.StartsWith("CGCS", StringComparison.CurrentCultureIgnoreCase))
            {
                spatialRef = string.Format(spatialRef, _Name, _Spheroid, _Radius, _Flattening, _PrimeMeridian, _Projection, flse_e, flse_n, _Meridian, _Scale, _ShiftY);
            }
            else
            {
                spatialRef = "PROJCS['{0}',GEOGCS['GCS_{0}',DATUM['D_{0}',SPHEROID['{0}',{1},{2}]],PRIMEM['{3}',0.0],UNIT['Degree',0.0174532925199433]],PROJECTION['{4}'],PARAMETER['False_Easting',{5}],PARAMETER['False_Northing',{6}],PARAMETER['Central_Meridian',{7}],PARAMETER['Scale_Factor',{8}],PARAMETER['Latitude_Of_Origin',{9}],UNIT['Meter',1.0]]";
                spatialRef = string.Format(spatialRef, _Spheroid, _Radius, _Flattening, _PrimeMeridian, _Projection, flse_e, flse_n, _Meridian, _Scale, _ShiftY);
            }

            return spatialRef;
        }

       /// <summary>
       ///  创建geodatabase数据库
       /// </summary>
       /// <param name="mdbfolder"></param>
       /// <param name="databaseName"></param>
       /// <param name="vectordata"></param>
       /// <param name="prj"></param>
       /// <param name="databaseType"></param>
        public void CreateGeodatabaseFile(string mdbfolder, string databaseName, VctVectorData vectordata, string prj, int databaseType = 0)
        {
            // Creates the geodatabase named databaseName in mdbfolder with its whole schema: one
            // feature dataset using prj, a class per feature code and a plain table per
            // geometry-less structure. It also renames duplicate layer names in the feature-code
            // entities, which later loading depends on.
            using (ComReleaser comReleaser = new ComReleaser())
            {

                IWorkspaceFactory workspaceFactory = null;
                IWorkspace workspace = null;
                IWorkspaceName workspacename = null;

                if (databaseType == 0)
                {
                    workspaceFactory = new AccessWorkspaceFactoryClass();
                }
                else if (databaseType == 1)
                {
                    workspaceFactory = new FileGDBWorkspaceFactoryClass();

                }
                // databaseType 0 uses the Access factory and 1 the file geodatabase factory;
                // Create makes the database and its name object is opened to get the workspace.
                workspacename = workspaceFactory.Create(mdbfolder, databaseName, null, 0);
                workspace = (workspacename as IName).Open() as IWorkspace;
                if (workspace == null)
                {
                    new Exception("创建mdb数据库失败");
                }

                comReleaser.ManageLifetime(workspaceFactory);
                comReleaser.ManageLifetime(workspace);
                //1先创建一个数据集
                IFeatureDataset featureDataset = CreateFeatureDataset(workspace, "TDBZSJJ", prj);

                if (featureDataset == null)
                {
                    new Exception("创建要素集失败");
                }

                comReleaser.ManageLifetime(featureDataset);

                //2循环创建对应的属性表及要素类

                List<string> checkdata = new List<string>();
                double mapscale = vectordata.VctHead.MapScale.ToDouble();

                //循环
                foreach (var item in vectordata.FeatureCodeTypeList)
                {
                   // A duplicate ZJ layer gets no class of its own, so every ZJ feature code loads
                   // into the single ZJ class. Other duplicates are renamed instead.
                   if( checkdata.Count(x => x == item.TCMC) > 0)
                   {
                       if (item.TCMC.Trim().Equals("ZJ", StringComparison.CurrentCultureIgnoreCase))
                       {
                           continue;
                       }

                       int checkint = 1;
                       string basename = item.TCMC;
                       // The suffix counts up from 1 until the name is free: with "A" and "A1"
                       // taken, a third "A" becomes "A2". The new name is written into item.TCMC,
                       // which InsertDataPointAndLine later uses to open the class.
                       while (checkdata.Count(x => x == item.TCMC) > 0)
                       {
                           item.TCMC = basename + checkint.ToString();
                           checkint++;
                       }

                   }
                    checkdata.Add( item.TCMC);
                    CreateFeatureClassToMdb(workspace, vectordata.TableStructureList.FirstOrDefault(x => x.TableName == item.AttributeTableName), item, prj, mapscale, featureDataset);
                }

                //插入没有几何图形的数据表
                if (vectordata.TableStructureList.Count(x => x.NoneGeometry) > 0)
                {

                   // Geometry-less structures become plain tables at the workspace root, outside
                   // the feature dataset.
                   List< VctTableStructureEntity> nonegeotable = vectordata.TableStructureList.Where(x => x.NoneGeometry).ToList();

                   foreach (var item in nonegeotable)
                   {
                       CreateTableToMdb(workspace, item);
                   }
                }

              

            }
        }

        
        #region IFeatureDataset创建要素集
        /// <summary>
        /// 创建要素集
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="datasetName"></param>
        /// <param name="prj"></param>
        /// <returns></returns>
        public IFeatureDataset CreateFeatureDataset(IWorkspace workspace, string datasetName, string prj)
        {
            try
            {
                // Creates the named feature dataset with the spatial reference built from prj;
                // errors are rethrown.
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                IFeatureDataset featureDataset = featureWorkspace.CreateFeatureDataset(datasetName, GetSpatialReference(prj, workspace));

                return featureDataset;
            }
            catch (System.Exception ex)
            {

                throw (ex);
            }
        }

      
        /// <summary>
        /// prj-序列化坐标系统
        /// workspace-工作空间
        /// 得到坐标系统
        /// </summary>
        /// <param name="prj"></param>
        /// <param name="workspace"></param>
        /// <returns></returns>
        public ISpatialReference GetSpatialReference(string prj, IWorkspace workspace)
        {
            ISpatialReferenceFactory spatialReferenceFactory =new SpatialReferenceEnvironmentClass();
            // The WKT from GetprjStr uses single quotes, which are switched to double quotes
            // before parsing, and the Chinese Gauss-Krüger projection name is replaced with
            // GAUSS_KRUGER. CreateESRISpatialReference then replaces pSref with the parsed system.
            prj = prj.Replace("'", "\"").Replace("高斯-克吕格投影", "GAUSS_KRUGER");


            int bytesRead;
            ISpatialReference pSref ;
            pSref = new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(4525);

            //由坐标系字符串创建空间参考
            spatialReferenceFactory.CreateESRISpatialReference(prj, out pSref, out bytesRead);


            bool needConfigHighPrecision = false;

            IWorkspaceProperties workspaceProperties = (IWorkspaceProperties)workspace;
            // High precision is enabled only when the workspace reports this property as supported
            // and its value converts to true.
            IWorkspaceProperty supportsHighPrecisionGeometries = workspaceProperties.get_Property(esriWorkspacePropertyGroupType.esriWorkspacePropertyGroup, 10);
            if (supportsHighPrecisionGeometries.IsSupported)
            {
                needConfigHighPrecision = Convert.ToBoolean(supportsHighPrecisionGeometries.PropertyValue);
            }


            // Resolution is derived from the system's horizon with the default XY resolution, and
            // XY, Z and M tolerances are all set to 0.0001 in the units of the coordinate system.
            IControlPrecision2 controlPrecision2 = (IControlPrecision2)pSref;
            //是否需要精度化
            controlPrecision2.IsHighPrecision = needConfigHighPrecision;
            //设置空间参考的XY分辨率和XY容差
            ISpatialReferenceResolution spatialReferenceResolution = (ISpatialReferenceResolution)pSref;
            //配置XY分辨率
            spatialReferenceResolution.ConstructFromHorizon();
            //配置默认的XY分辨率
            spatialReferenceResolution.SetDefaultXYResolution();
            //设置空间容差
            double tolerance = 0.0001;
            ISpatialReferenceTolerance spatialReferenceTolerance = pSref as ISpatialReferenceTolerance;
            if (spatialReferenceTolerance != null)
            {
                spatialReferenceTolerance.XYTolerance = tolerance;
                spatialReferenceTolerance.ZTolerance = tolerance;
                spatialReferenceTolerance.MTolerance = tolerance;
            }
            return pSref;
        }
        #endregion
        #region ITable 创建表
        //创建表
        private void CreateTableToMdb(IWorkspace pWorkspace, VctTableStructureEntity vctTableStructureEntity)
        {
            try
            {
                //pFulds Set  属性表

               IFeatureWorkspace pFeatureWorkSpace=pWorkspace as IFeatureWorkspace;

               //得到字段
               IFields fields = new FieldsClass();
               // Fields come straight from the VCT column list, without an OBJECTID field added
               // here.
               SetField(ref fields, vctTableStructureEntity);

                //创建表
               UID pCLSID = new UIDClass();
               pCLSID.Value = "esriGeoDatabase.Object";

               IFieldChecker fieldchecker = new FieldCheckerClass();
               IEnumFieldError fldErr = null;
               IFields validatedFields = null;

               fieldchecker.ValidateWorkspace = pFeatureWorkSpace as IWorkspace;
               // The field checker adjusts fields for this workspace and may rename invalid names;
               // the table is then created with the plain object class and no config keyword.
               fieldchecker.Validate(fields, out fldErr, out validatedFields);

              pFeatureWorkSpace.CreateTable(vctTableStructureEntity.TableName, validatedFields, pCLSID, null, "");


            }
            catch (System.Exception ex)
            {

                throw (ex);
            }

        }

        //创建要素类（注记类的参考比例尺为mapscale）
        private void CreateFeatureClassToMdb(IWorkspace pWorkspace, VctTableStructureEntity vctTableStructureEntity, VctFeatureCodeEntity featureCodeEntity, string prj, double mapscale, IFeatureDataset featureDataset)
        {
            // Creates one class for a feature code: OBJECTID, a SHAPE field in prj, then the
            // attribute fields. A null structure creates nothing, and ConvertVCT skips such codes
            // too.
            try
            {
                //没有表结构的要素类不创建
                if (vctTableStructureEntity == null)
                {
                    return;
                }

                //OBJECTID、SHAPE及属性字段
                IFields fields = new FieldsClass();
                IFieldsEdit fieldsEdit = (IFieldsEdit)fields;

                IField oidField = new FieldClass();
                IFieldEdit oidFieldEdit = (IFieldEdit)oidField;
                oidFieldEdit.Name = "OBJECTID";
                oidFieldEdit.Type = esriFieldType.esriFieldTypeOID;
                fieldsEdit.AddField(oidField);

                IGeometryDef geometryDef = new GeometryDefClass();
                IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)geometryDef;
                // Points and lines map to point and polyline; every other type, annotation
                // included, gets a polygon SHAPE definition.
                switch (featureCodeEntity.GeoType)
                {
                    case GeoTypeEnum.POINT:
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPoint;
                        break;
                    case GeoTypeEnum.LINE:
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolyline;
                        break;
                    default:
                        geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                        break;
                }
                geometryDefEdit.SpatialReference_2 = GetSpatialReference(prj, pWorkspace);

                IField shapeField = new FieldClass();
                IFieldEdit shapeFieldEdit = (IFieldEdit)shapeField;
                shapeFieldEdit.Name = "SHAPE";
                shapeFieldEdit.Type = esriFieldType.esriFieldTypeGeometry;
                shapeFieldEdit.GeometryDef_2 = geometryDef;
                fieldsEdit.AddField(shapeField);

                SetField(ref fields, vctTableStructureEntity);

                IFieldChecker fieldchecker = new FieldCheckerClass();
                IEnumFieldError fldErr = null;
                IFields validatedFields = null;

                fieldchecker.ValidateWorkspace = pWorkspace;
                fieldchecker.Validate(fields, out fldErr, out validatedFields);

                UID pCLSID = new UIDClass();
                // Annotation codes create an annotation class inside the dataset with the
                // annotation extension, and a reference scale equal to the map scale in meters;
                // other codes create a simple feature class in the dataset.
                if (featureCodeEntity.GeoType == GeoTypeEnum.ANNOTATION)
                {
                    pCLSID.Value = "esriCarto.AnnotationFeature";
                    UID pEXTCLSID = new UIDClass();
                    pEXTCLSID.Value = "esriCarto.AnnotationFeatureClassExtension";

                    IGraphicsLayerScale graphicsLayerScale = new GraphicsLayerScaleClass();
                    graphicsLayerScale.ReferenceScale = mapscale;
                    graphicsLayerScale.Units = esriUnits.esriMeters;

                    IFeatureWorkspaceAnno featureWorkspaceAnno = pWorkspace as IFeatureWorkspaceAnno;
                    featureWorkspaceAnno.CreateAnnotationClass(featureCodeEntity.TCMC, validatedFields, pCLSID, pEXTCLSID, "SHAPE", "", featureDataset, null, null, graphicsLayerScale, null, true, false, false);
                }
                else
                {
                    pCLSID.Value = "esriGeoDatabase.Feature";
                    featureDataset.CreateFeatureClass(featureCodeEntity.TCMC, validatedFields, pCLSID, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                }
            }
            catch (System.Exception ex)
            {

                throw (ex);
            }
        }

        /// <summary>
        /// 设置字段
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="vctTableStructureEntity"></param>
        public void SetField(ref IFields fields, VctTableStructureEntity vctTableStructureEntity)
        {
            try
            {
                IField destField = new FieldClass();
                IFieldEdit destFieldEdit = (IFieldEdit)destField;

                IFieldsEdit destFieldDesEdit = (IFieldsEdit)fields;

                // Appends one field per VCT column to the given field set, with names trimmed. A
                // field whose column type matches no case is still added, with no type set here.
                foreach (var item in vctTableStructureEntity.Columns)
                {
                    destField = new FieldClass();
                    destFieldEdit = (IFieldEdit)destField;
                    destFieldEdit.Name = item.ColumnName.Trim();
                    switch (item.ColumnType)
                    {
                        case VctColumsTypeEnum.CHAR:
                            destFieldEdit.Type = esriFieldType.esriFieldTypeString;
                            destFieldEdit.Length = item.Length;
                            break;
                        case VctColumsTypeEnum.VARCHAR:
                            destFieldEdit.Type = esriFieldType.esriFieldTypeString;
                            // VARCHAR columns without a positive length get 254 characters.
                            if (item.Length>0)
                            {
                                destFieldEdit.Length = item.Length; 
                            }
                            else
                            {
                                 destFieldEdit.Length = 254;
                            }
                            
                            break;
                        case VctColumsTypeEnum.INT:
                        case VctColumsTypeEnum.INT2:
                        case VctColumsTypeEnum.INT4:
                        case VctColumsTypeEnum.INT8:

                            // Integer types of length below 4 become small integers, others long
                            // integers, whatever the declared integer kind.
                            if (item.Length < 4)
                            {
                                destFieldEdit.Type = esriFieldType.esriFieldTypeSmallInteger;
                            }
                            else
                            {
                                destFieldEdit.Type = esriFieldType.esriFieldTypeInteger;
                            }
                            destFieldEdit.Length = item.Length;
                            break;
                        case VctColumsTypeEnum.FLOAT:
                            destFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                            destFieldEdit.Length = item.Length;
                            destFieldEdit.Precision = item.Precision;
                            break;
                        case VctColumsTypeEnum.DATE:
                        case VctColumsTypeEnum.DATETIME:
                        case VctColumsTypeEnum.TIME:
                            destFieldEdit.Type = esriFieldType.esriFieldTypeDate;
                            break;
                        // VARBIN data is not stored in the field; the column holds the path of a
                        // copied file, hence a 1024-character string.
                        case VctColumsTypeEnum.VARBIN:
                                //类型说明：
                                //VARBIN:长度不定类型，二进制数据。属性项数据直接存储为文件路径。
                            destFieldEdit.Type = esriFieldType.esriFieldTypeString;
                               destFieldEdit.Length = 1024;
                            
                            break;
                        default:
                            break;
                    }
                    destFieldDesEdit.AddField(destField);
                }
            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// 得到字段
        /// </summary>
        /// <param name="vctTableStructureEntity"></param>
        public List<IField> GetField(VctTableStructureEntity vctTableStructureEntity)
        {
            try
            {
                // Builds the same field definitions as SetField and returns them as a list, except
                // that names are not trimmed and VARCHAR length is int.MaxValue.
                List<IField> reslt = new List<IField>();

                IField destField = new FieldClass();
                IFieldEdit destFieldEdit = (IFieldEdit)destField;

                foreach (var item in vctTableStructureEntity.Columns)
                {
                    destField = new FieldClass();
                    destFieldEdit = (IFieldEdit)destField;

                    destFieldEdit.Name = item.ColumnName;

                    switch (item.ColumnType)
                    {
                        case VctColumsTypeEnum.CHAR:
                            destFieldEdit.Type = esriFieldType.esriFieldTypeString;
                            destFieldEdit.Length = item.Length;
                            break;
                        case VctColumsTypeEnum.VARCHAR:
                            destFieldEdit.Type = esriFieldType.esriFieldTypeString;
                            destFieldEdit.Length = int.MaxValue;
                            break;
                        case VctColumsTypeEnum.INT:
                        case VctColumsTypeEnum.INT2:
                        case VctColumsTypeEnum.INT4:
                        case VctColumsTypeEnum.INT8:

                            if (item.Length < 4)
                            {
                                destFieldEdit.Type = esriFieldType.esriFieldTypeSmallInteger;
                            }
                            else
                            {
                                destFieldEdit.Type = esriFieldType.esriFieldTypeInteger;
                            }
                            destFieldEdit.Length = item.Length;
                            break;
                        case VctColumsTypeEnum.FLOAT:
                            destFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                            destFieldEdit.Length = item.Length;
                            destFieldEdit.Precision = item.Precision;
                            break;
                        case VctColumsTypeEnum.DATE:
                        case VctColumsTypeEnum.DATETIME:
                        case VctColumsTypeEnum.TIME:
                            destFieldEdit.Type = esriFieldType.esriFieldTypeDate;
                            break;
                        case VctColumsTypeEnum.VARBIN:
                            //类型说明：
                            //VARBIN:长度不定类型，二进制数据。属性项数据直接存储为文件路径。
                            destFieldEdit.Type = esriFieldType.esriFieldTypeString;
                            destFieldEdit.Length = 1024;
                            break;
                        default:
                            break;


                    }

                    reslt.Add(destField);
                }

                return reslt;
            }
            catch (Exception)
            {
                throw;
            }


        }
        #endregion
       
        private string VarBinFileCoby(string tablename, object valueobj)
        {
            string newfilepath = string.Empty;
            // Copies the file named by the value into the 外挂文件 folder under RootPath, in a
            // subfolder per table, and returns the new path. Files with the same name in one table
            // overwrite each other, and a value that is not an existing file returns an empty
            // string.
            if (File.Exists(valueobj.ToTrim()))
            {
                newfilepath = Path.Combine(RootPath, "外挂文件", tablename);
                if (!Directory.Exists(newfilepath))
                {
                    Directory.CreateDirectory(newfilepath);
                }
                newfilepath = Path.Combine(newfilepath, Path.GetFileName(valueobj.ToTrim()));
                File.Copy(valueobj.ToTrim(), newfilepath, true);
            }
            return newfilepath;
        } 

        /// <summary>
        /// varchar处理
        /// 根据位置读取变长字符串的值
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="position"></param>
        /// <returns></returns>
       public string GetVarcharValue(FileStream fs, VctPositionEntity position)
        {
            // Reads the recorded byte range and then restores the stream position, so callers
            // reading line by line can continue where they were.
            long currenpositon=fs.Position;

            fs.Position=position.BeginPosition;

            byte[] bts=new byte[position.EndPostion-position.BeginPosition];
            fs.Read(bts, 0, bts.Length); 
            fs.Position=currenpositon;

            // Bytes are decoded as GB2312, tabs become line breaks and trailing whitespace,
            // including the final line break before the separator line, is trimmed.
            string varchar=  RegexReplace( Encoding.GetEncoding("gb2312").GetString( bts)).TrimEnd();
            return varchar;
        }

        public List<string> ReadLine(FileStream fs, byte[] buffer, int lineCount = 1)
        {
            // Reads up to lineCount lines using the caller's buffer. Each newline, with a
            // preceding CR removed, ends a line; blank lines count towards lineCount but add
            // nothing to the result, so callers check the result count. At end of file the lines
            // found so far are returned.
            List<string> result = new List<string>();
            List<byte> linebyte = new List<byte>();
            while (lineCount > 0)
            {
                int i = fs.Read(buffer, 0, buffer.Length);
                //读取完毕？
                if (i == 0)
                {
                    break;
                }
                for (int j = 0; j < i; j++)
                {
                    //按照换行读取
                    if (buffer[j] == '\n')
                    {
                        //回车
                        if ((j > 0) && (buffer[j - 1] == '\r'))
                        {
                            //去掉回车符号
                            linebyte.RemoveAt(linebyte.Count-1);
                        }
                        if (linebyte.Count > 0)
                        {
                            //处理数据
                            result.Add(GetStrByByteArry(linebyte.ToArray()));
                            linebyte.Clear();
                        }
                        // When the last requested line ends, the stream is moved back past the
                        // bytes read beyond it: with 256 bytes read and the newline at index 40,
                        // seeking by 40-256+1 = -215 leaves the position just after that newline.
                        lineCount--;
                        if (lineCount==0)
                        {
                             fs.Seek(j- i+1,SeekOrigin.Current);
                             break;
                        }
                    }
                    else
                    {
                        linebyte.Add(buffer[j]);
                    }
                }
            }
            return result;
        }


        public List<string> ReadLineToZero(FileStream fs, byte[] buffer, string endStr="0")
        {
            // Reads trimmed, non-blank lines until one equals endStr, ignoring case, and returns
            // the lines before it. Reading also stops once more than 10000 lines are collected,
            // and the stream is rewound to just after the last newline handled.
            List<string> result = new List<string>();
            List<byte> linebyte = new List<byte>();
            bool flag = false;
            while (!flag)
            {
                int i = fs.Read(buffer, 0, buffer.Length);
                //读取完毕？
                if (i == 0)
                {
                    break;
                }
                for (int j = 0; j < i; j++)
                {
                    //按照换行读取
                    if (buffer[j] == '\n')
                    {
                        //回车
                        if ((j > 0) && (buffer[j - 1] == '\r'))
                        {
                            //去掉回车符号
                            linebyte.RemoveAt(linebyte.Count - 1);
                        }
                        if (linebyte.Count > 0)
                        {
                            //处理数据
                            string str = GetStrByByteArry(linebyte.ToArray()).Trim();
                            if (!string.IsNullOrWhiteSpace(str))
                            {
                                if (str.Equals(endStr, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    flag = true;
                                }
                                else
                                {
                                    result.Add(str);
                                }
                            }


                            linebyte.Clear();
                        }
                      
                        // The same backward seek as in ReadLine keeps the stream right after the
                        // terminating line, or after the line that passed the 10000-line limit.
                        if (flag||result.Count>10000)
                        {
                            flag = true;
                          //控制文件流指针
                            fs.Seek(j - i + 1, SeekOrigin.Current);
                            break;
                        }
                    }
                    else
                    {
                        linebyte.Add(buffer[j]);
                    }
                }
            }
            return result;
        }

        public string GetStrByByteArry(byte[] buffer)
        {
            // Decodes bytes as GB2312 and trims surrounding whitespace; used for the lines
            // produced by the buffered readers above.
            return Encoding.GetEncoding("gb2312").GetString(buffer).Trim();
        }

        #endregion

    }
}
