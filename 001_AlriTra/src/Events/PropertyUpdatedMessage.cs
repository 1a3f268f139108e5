/*
 * Message pairing a property name with its new value; the value is untyped and both properties
 * stay settable after construction.
 */
namespace AlriTra.Events
{
    public class PropertyUpdatedMessage
    {
        public string PropertyName { get; set; }
        public object NewValue { get; set; }

        public PropertyUpdatedMessage(string propertyName, object newValue)
        {
            PropertyName = propertyName;
            NewValue = newValue;
        }
    }
}
