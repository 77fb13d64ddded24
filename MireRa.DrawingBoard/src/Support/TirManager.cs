using System;
using System.Collections.Generic;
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

        /// <summary>
        /// Answer field an exercise of this package reports its answer in (NoSet: none).
        /// </summary>
        public AnswersCategory AnswersCategory { get; set; }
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

        private readonly Dictionary<string, TirModel> tirs = new Dictionary<string, TirModel>(StringComparer.OrdinalIgnoreCase);

        private TirManager()
        {
        }

        /// <summary>
        /// Registers the packages shipped with the program (each folder of Resources\Tir, described by
        /// its tir.json) under their names; the main program calls it once at start-up.
        /// </summary>
        public void CreateTir()
        {
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Tir");
            if (!Directory.Exists(root))
            {
                return;
            }
            foreach (string directory in Directory.GetDirectories(root))
            {
                TirModel model = GetResToolType(directory);
                lock (tirs)
                {
                    tirs[model.TirName ?? Path.GetFileName(directory)] = model;
                }
            }
        }

        /// <summary>
        /// The registered package of that name (an exercise's question type); an unknown name gives a
        /// package of category Other with no id.
        /// </summary>
        public TirModel GetTirByName(string name)
        {
            TirModel model;
            lock (tirs)
            {
                if (name != null && tirs.TryGetValue(name, out model))
                {
                    return model;
                }
            }
            return new TirModel { TirName = name };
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
