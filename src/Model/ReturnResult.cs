namespace Model
{
    /// <summary>
    /// 執行結果: Code "1" done, "0" not
    /// </summary>
    public class ReturnResult
    {
        public string Code { get; set; }
        public string Msg { get; set; }
    }
}
