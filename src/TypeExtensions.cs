using System.Linq;

namespace Valnenix.Logging
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Returns the type name, with the names of the generic arguments in brackets for closed generic types.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string NameFormatted(this System.Type t)
        {
            // Throws ArgumentNullException because t.Name is needed below.
            if (t == null) throw new System.ArgumentNullException(nameof(t));

            var tickIndex = t.Name.IndexOf('`');
            // Closed generics drop the arity suffix and list their argument names:
            // Dictionary<string,int> gives "Dictionary[String,Int32]". The arguments use a plain
            // Name, so List<List<int>> gives "List[List`1]". Open definitions keep "List`1".
            return (t.IsGenericType && !t.IsGenericTypeDefinition)
              ? string.Format(
                   "{0}[{1}]",
                   tickIndex < 0 ? t.Name : t.Name.Substring(0, tickIndex),
                   string.Join(",", t.GetGenericArguments().Select(z => z.Name).ToArray()))
              : t.Name;
        }
    }
}
