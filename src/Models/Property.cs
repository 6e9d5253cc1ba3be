namespace Models {
    /// <summary>
    /// 模型自定义属性
    /// </summary>
    public class Property {
        public string Name { get; set; }

        /// <summary>
        /// 属性类型（swCustomInfoType_e）
        /// </summary>
        public int Type { get; set; }

        public string Value { get; set; }
    }
}
