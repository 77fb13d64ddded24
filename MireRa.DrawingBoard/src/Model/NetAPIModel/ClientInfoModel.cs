/*
 * Carries client update information from the network API: a version, the update text, and a list
 * of files, each with a name, extension, download path and size, all held as strings. FileList
 * stays null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    public class ClientInfoModel
    {
        public string Version { get; set; }
        public string Updatecontent { get; set; }
        public List<FileModels> FileList { get; set; }
    }
    public  class FileModels
    {
        public string ExName { get; set; }
        public string DownPath { get; set; }
        public string Size { get; set; }
        public string Name { get; set; }
    }
 
}
