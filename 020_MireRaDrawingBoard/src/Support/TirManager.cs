using System;
using System.IO;
using MireRa.CommonUtils.Logger;
using Newtonsoft.Json;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// What a .tir tool or exercise package is: its id, name and category.
    /// </summary>
    public class TirModel
    {
        public string TirId { get; set; }

        public string TirName { get; set; }

        public TirCategory TirCategory { get; set; } = TirCategory.Other;
    }

    /// <summary>
    /// Reads unpacked .tir packages. A package describes itself in a "tir.json" beside its index
    /// page ({"TirId": ..., "TirName": ..., "TirCategory": ...}); one without it is of category
    /// Other, named after its folder.
    /// </summary>
    public sealed class TirManager
    {
        public const string ManifestName = "tir.json";

        public static TirManager Instance { get; } = new TirManager();

        private TirManager()
        {
        }

        /// <summary>
        /// The description of the package unpacked in <paramref name="packageDirectory"/>.
        /// </summary>
        public TirModel GetResToolType(string packageDirectory)
        {
            string manifest = Path.Combine(packageDirectory, ManifestName);
            if (File.Exists(manifest))
            {
                try
                {
                    TirModel model = JsonConvert.DeserializeObject<TirModel>(File.ReadAllText(manifest));
                    if (model != null)
                    {
                        return model;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("读取Tir包描述失败：" + manifest, ex);
                }
            }
            return new TirModel { TirName = Path.GetFileName(packageDirectory) };
        }

        /// <summary>
        /// Tools (teacher's, common and students' subject tools) open in the small embedded view;
        /// exercises and other packages in the full HTML view.
        /// </summary>
        public bool CheckIsOpenInForm(TirModel model)
        {
            if (model == null)
            {
                return false;
            }
            switch (model.TirCategory)
            {
                case TirCategory.SubjectTool:
                case TirCategory.CommonTool:
                case TirCategory.SubjectTool2:
                case TirCategory.SubjectTool3:
                    return true;
                default:
                    return false;
            }
        }
    }
}
