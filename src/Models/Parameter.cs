/*
 * A pair of strings, such as D1@草图1 and 200, that SetParameter applies to a model.
 */
namespace Models {
    /// <summary>
    /// 模型参数：零件表的列名与取值
    /// </summary>
    public class Parameter {
        public Parameter(string name, string value) {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
