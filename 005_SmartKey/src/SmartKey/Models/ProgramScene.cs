using System.Windows.Media;

namespace SmartKey
{
    /// <summary>
    /// 场景的快捷启动程序，按场景以 JSON 存入注册表。ProgramType：0 快速检索，1 程序（exe），
    /// 2 应用商店应用（Filepath 为 "容器名!AppId"）。
    /// </summary>
    public class ProgramScene
    {
        public string Name { get; set; }
        public string Filepath { get; set; }
        public int ProgramType { get; set; }
        /// <summary>
        /// The logo of a Store app; the shortcut's arguments for a program.
        /// </summary>
        public string ImagePath { get; set; }
    }

    /// <summary>
    /// 设置窗口中可选的一个程序
    /// </summary>
    public class FilePathModel
    {
        public string Name { get; set; }
        public string Filepath { get; set; }
        public string FileTargetPath { get; set; }
        public ImageSource ExeImage { get; set; }
        public int ProgramType { get; set; }
        public string ImagePath { get; set; }
    }
}
