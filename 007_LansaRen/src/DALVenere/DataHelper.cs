using System.Data;

namespace LansaRen.DALVenere
{
    /// <summary>
    /// Builds provider parameters; the name is kept, but OleDb binds by position.
    /// </summary>
    internal static class DataHelper
    {
        internal static T GetParameter<T>(string name, object value) where T : IDbDataParameter, new()
        {
            T parameter = new T();
            parameter.ParameterName = name;
            parameter.Value = value;
            return parameter;
        }
    }
}
