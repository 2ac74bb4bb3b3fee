namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// 下载服务器，对应 updateManifest 文件中的 Server 节点
    /// </summary>
    public class UpdateServer
    {
        /// <summary>
        /// 服务器名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 服务器下载地址
        /// </summary>
        public string Path;

        /// <summary>
        /// 此次更新选择的服务器
        /// </summary>
        public bool Selected;

        /// <summary>
        /// 是否是鼠标悬停的服务器
        /// </summary>
        public bool Hover;

        /// <summary>
        /// 访问速度（进行等级分类）
        /// </summary>
        public int Speed = -3;

        /// <summary>
        /// 构造器
        /// </summary>
        public UpdateServer(string name, string path)
        {
            // Speed starts at -3 until a test reports a result; a failed test sets -1.
            this.Name = name;
            this.Path = path;
        }

        /// <summary>
        /// 列表中显示的值取 Name 属性
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
