namespace DrameLor.Framework.Core
{
    /// <summary>
    /// Общая информация о Framework.
    /// </summary>
    public static class FrameworkInfo
    {
        /// <summary>
        /// Имя фреймворка.
        /// </summary>
        public const string Name = "DrameLor Unity Framework";

        /// <summary>
        /// Текущая версия фреймворка.
        /// </summary>
        public const string Version = "0.5.0";

        /// <summary>
        /// Возвращает строку с именем и версией фреймворка.
        /// </summary>
        public static string GetInfo()
        {
            // Produces "DrameLor Unity Framework v0.5.0". Being const, Name and Version are copied
            // into calling assemblies when those assemblies are compiled.
            return $"{Name} v{Version}";
        }
    }
}
