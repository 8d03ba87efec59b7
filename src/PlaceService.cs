/*
 * Keeps map markers as lines of the form type;latitude;longitude in a text file whose path comes
 * from the MarkersFile app setting. Each public method takes the static lock and lets readFile
 * scan the file in one of three modes ("Get", "Add", "Del"). For Add and Del it then hands a text
 * block to writeFile while still holding the lock. Add appends one line, while Del rewrites the
 * whole file from the lines it kept. A null list from readFile means the file is absent, the input
 * is incomplete, or (for Add) the marker already exists, and the callers then report Code "0".
 */
using System;
using System.Collections.Generic;
using Model;
using Service.Interface;

using System.IO;
using System.Threading;
using System.Web;
using System.Configuration;
namespace Service
{
    public class PlaceService : IPlaceService
    {
        // Requests of one application share the file, so each job holds this lock from its read
        // to its write.
        private static readonly object fileLock = new object();
        /// <summary>
        /// Returns every stored line whose three fields are non-empty, in file order, or null when
        /// the file does not exist.
        /// </summary>
        public List<PlaceModel> GetPlaces()
        {
            List<Model.PlaceModel> list = new List<PlaceModel>();
            Monitor.Enter(fileLock);
            try
            {
                // The empty model is only a placeholder, since Get mode never reads its fields.
                list = readFile(new PlaceModel(), "Get");
            }
            catch(Exception ex)
            {
                list = null;
                throw ex;
            }
            finally
            {
                // Released in finally so a failed read does not leave the lock held against later
                // requests.
                Monitor.Exit(fileLock);
            }
            return list;
        }
        public ReturnResult AddPlace(PlaceModel model)
        {
            Model.ReturnResult returnResult = new ReturnResult();
            List<Model.PlaceModel> list = new List<PlaceModel>();
            string lineAdd = string.Empty;
            Monitor.Enter(fileLock);
            try
            {
                // In Add mode the list holds only the new model when it is not already stored, and
                // is null otherwise, so it never carries the existing markers.
                list = readFile(model,"Add");
                // A non-null list already has one item here; a duplicate, a missing field or a
                // missing file all fall to the else branch.
                if (list != null && list.Count > 0)
                {
                    // Built with the same order and separators as readFile's strAddLine, so a
                    // later Add of the same values is seen as a duplicate; type "A", latitude
                    // "25.03" and longitude "121.5" give "A;25.03;121.5".
                    lineAdd = model.PlaceType + ";" + model.Latitude + ";" + model.Longitude + Environment.NewLine;
                    // Appends rather than rewriting, so the existing lines stay untouched.
                    returnResult = writeFile(lineAdd, true);
                }
                else
                {
                    returnResult.Code = "0";
                    returnResult.Msg = "";
                }
            }
            catch(Exception ex)
            {
                returnResult.Code = "0";
                returnResult.Msg = ex.ToString();
                throw ex;
            }
            finally
            {
                Monitor.Exit(fileLock);
            }
            return returnResult;
        }
        public ReturnResult DelPlace(PlaceModel model)
        {
            Model.ReturnResult returnResult = new ReturnResult();
            List<Model.PlaceModel> list = new List<PlaceModel>();

            string lineAdd = string.Empty;
            Monitor.Enter(fileLock);
            try
            {
                // Del mode returns every stored line except those exactly equal to the target, so
                // all copies of a matching line are dropped.
                list = readFile(model, "Del");
                // An empty list empties the file, so the only remaining marker can be deleted.
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Each kept line is rebuilt from its first three fields only, so any text
                        // after a third separator is not written back.
                        lineAdd = lineAdd + list[i].PlaceType + ";" + list[i].Latitude + ";" + list[i].Longitude + Environment.NewLine;
                    }
                    // false truncates and rewrites the file; when no line matched, the same lines
                    // are written back and Code is still "1".
                    returnResult = writeFile(lineAdd, false);
                }
                else
                {
                    returnResult.Code = "0";
                    returnResult.Msg = "";
                }
            }
            catch(Exception ex)
            {
                returnResult.Code = "0";
                returnResult.Msg = ex.ToString();
                throw ex;
            }
            finally
            {
                Monitor.Exit(fileLock);
            }
            return returnResult;
        }
        /// <summary>
        /// 讀檔
        /// </summary>
        private List<PlaceModel> readFile(PlaceModel model, string strReadType)
        {
            List<Model.PlaceModel> list = new List<PlaceModel>();
            // The path is resolved with Server.MapPath through HttpContext.Current, so these
            // methods need a current web request.
            string strFilePath = ConfigurationManager.AppSettings["MarkersFile"];  //讀取檔案路徑
            // A missing file gives null in every mode, so the file must already exist before Add
            // can write to it.
            if (File.Exists(HttpContext.Current.Server.MapPath(strFilePath)))
            {
                StreamReader streamReader = new StreamReader(HttpContext.Current.Server.MapPath(strFilePath));
                string lineOfText = string.Empty;
                string strAddLine = string.Empty;
                bool IsDuplicate = false;
                bool IsExecDone = false;
                try
                {
                    if (strReadType == "Add" || strReadType == "Del")
                    {
                        // Add and Del read nothing unless all three fields are set, so the list
                        // is null and the callers report Code "0".
                        if (!string.IsNullOrEmpty(model.PlaceType) && !string.IsNullOrEmpty(model.Latitude) && !string.IsNullOrEmpty(model.Longitude))
                        {
                            // Compared as raw text with no newline, as ReadLine returns it, so
                            // "A;25.03;121.5" and "A;25.030;121.5" count as different markers.
                            strAddLine = model.PlaceType + ";" + model.Latitude + ";" + model.Longitude;
                            IsExecDone = true;
                        }
                    }
                    if (strReadType == "Get")
                    {
                        IsExecDone = true;
                    }
                    if (IsExecDone)
                    {
                        while ((lineOfText = streamReader.ReadLine()) != null)
                        {
                            string[] arrTmp = lineOfText.Split(';');

                            if (strReadType == "Get")
                            {
                                // A blank line splits into one empty element, so the first check
                                // fails and the later indexes are never reached.
                                if (!string.IsNullOrEmpty(arrTmp[0]) && !string.IsNullOrEmpty(arrTmp[1]) && !string.IsNullOrEmpty(arrTmp[2]))
                                {
                                    list.Add(new PlaceModel
                                    {
                                        PlaceType = arrTmp[0],
                                        Latitude = arrTmp[1],
                                        Longitude = arrTmp[2]
                                    });
                                }
                            }
                            else if (strReadType == "Add")
                            {
                                // Only flags the match; the scan still runs to the end of the
                                // file.
                                if (lineOfText == strAddLine)
                                {
                                    IsDuplicate = true;
                                }
                            }
                            else if (strReadType == "Del")
                            {
                                if (lineOfText != strAddLine)
                                {
                                    list.Add(new PlaceModel
                                    {
                                        PlaceType = arrTmp[0],
                                        Latitude = arrTmp[1],
                                        Longitude = arrTmp[2]
                                    });
                                }
                            }                   
                        }
                        //當讀檔完成且無檔案重複時，給予集合新增一筆新的資料 
                        if (strReadType == "Add")
                        {
                            if (!IsDuplicate)
                            {
                                list.Add(model);
                            }
                            else
                            {
                                // null tells AddPlace to skip the write and report Code "0".
                                list = null;
                            }
                        }
                    }
                    else
                    {
                        // Reached when an Add or Del lacks a field, or the mode string is none of
                        // the three.
                        list = null;
                    }
                }
                catch (Exception ex)
                {
                    list = null;
                    throw ex;
                }
                finally
                {
                    // Closed in finally so the file is released before writeFile reopens it.
                    streamReader.Close();
                }
            }
            else
            {
                list = null;
            }
            return list;
        }
        /// <summary>
        /// 寫檔
        /// </summary>
        private ReturnResult writeFile(string lineAdd, bool blAppend)
        {
            Model.ReturnResult returnResult = new ReturnResult();
            string strFilePath = ConfigurationManager.AppSettings["MarkersFile"];  //讀取檔案路徑
            // The append flag chooses between adding to the end (AddPlace) and replacing the
            // contents (DelPlace).
            StreamWriter streamWriter = new StreamWriter(HttpContext.Current.Server.MapPath(strFilePath), blAppend);
            try
            {
                streamWriter.Write(lineAdd);
                returnResult.Code = "1";
                returnResult.Msg = "";
            }
            catch(Exception ex)
            {
                returnResult.Code = "0";
                returnResult.Msg = ex.ToString();
                throw ex;
            }
            finally
            {
                // Closing flushes the buffered text, so the write reaches the file only at this
                // point.
                streamWriter.Close();
            }
            return returnResult;
        }
    }
}
