/*
 * Bundles an event name, an optional string argument and an untyped tag into one payload object.
 */
namespace MireRa.Framework
{
    public class EventParameter
    {
        public string EventName { get; set; }
        public string Parameter { get; set; }
        public object Tag { get; set; }

        public EventParameter()
        {
        }

        public EventParameter(string name)
        {
            this.EventName = name;
        }

        /// <summary>
        /// Each longer constructor chains to the shorter one, so any value left out stays null.
        /// </summary>
        public EventParameter(string name, string parameter)
            : this(name)
        {
            this.Parameter = parameter;
        }

        public EventParameter(string name, string parameter, object tag)
            : this(name, parameter)
        {
            this.Tag = tag;
        }
    }
}
