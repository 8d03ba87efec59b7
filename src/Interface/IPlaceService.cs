using System.Collections.Generic;
using Model;
namespace Service.Interface
{
    /// <summary>
    /// Reads and edits map markers kept in a text file.
    /// </summary>
    public interface IPlaceService
    {
        /// <summary>
        /// 取得標記清單
        /// </summary>
        List<Model.PlaceModel> GetPlaces();
        /// <summary>
        /// 新增標記
        /// </summary>
        Model.ReturnResult AddPlace(Model.PlaceModel model);
        /// <summary>
        /// 刪除標記
        /// </summary>
        Model.ReturnResult DelPlace(PlaceModel model);
    }
}
