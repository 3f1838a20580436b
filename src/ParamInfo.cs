/*
 * Pairs a parameter name with its value in two public fields.
 */
namespace Obvovia.Orm.EntityBroker
{
    public class ParamInfo
    {
        public string Name;
        public object Value;
    }
}
