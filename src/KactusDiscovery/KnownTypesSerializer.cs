using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono hands an operation's ServiceKnownType types to its serializer only when the
    // operation is asynchronous, so an object[] in an object parameter fails to serialize
    // there; this behaviour hands them on for every operation of a contract.
    public class KnownTypesSerializer : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesSerializer(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        /// <summary>
        /// This must run before the channel is created or the host is opened, because the
        /// serializer behaviours are read at that point.
        /// </summary>
        public static void Apply(ContractDescription contract)
        {
            foreach (var operation in contract.Operations)
            {
                // Remove the default behaviour first, so that it does not also build a serializer
                // that lacks the known types.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializer(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Union drops any known type that was already passed in.
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
        }
    }
}
