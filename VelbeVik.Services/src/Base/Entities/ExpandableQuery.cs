namespace VelbeVik.Services.Base.Entities
{
    /// <summary>
    /// SQL text with its parameters, run by Repository.QueryList.
    /// </summary>
    public class ExpandableQuery<T>
    {
        public string SQLQuery { get; set; }

        public object[] Params { get; set; } = new object[0];
    }
}
