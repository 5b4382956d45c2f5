// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException: the
// members that the library calls, serving the instances of the simulated machine
// (SimulatedMachine.cs). A query is answered with every instance of the class named after FROM.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Stubs;

namespace System.Management
{
    public class PropertyData
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    public class ManagementObject
    {
        public List<PropertyData> Properties { get; private set; }

        internal ManagementObject(IDictionary<string, object> values)
        {
            Properties = values.Select(pair => new PropertyData(pair.Key, pair.Value)).ToList();
        }

        public object this[string propertyName]
        {
            get { return Properties.Find(property => property.Name == propertyName)?.Value; }
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string className;

        public ManagementObjectSearcher(string queryString) : this(@"root\cimv2", queryString)
        {
        }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            className = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public List<ManagementObject> Get()
        {
            Dictionary<string, object>[] instances;
            SimulatedMachine.Wmi.TryGetValue(className, out instances);
            return (instances ?? new Dictionary<string, object>[0]).Select(values => new ManagementObject(values)).ToList();
        }
    }
}
