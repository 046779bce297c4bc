/*
 * Sets up the engine's Json.NET settings, with a serialization binder and a contract resolver. The
 * binder writes "$type" as a bare class name for engine data-model types whose short name is
 * unique, and reads such names back through the same map. Any other type name must pass an
 * allow-list of model types and basic system types. The resolver makes interface-typed values
 * deserialize into a default concrete class when no "$type" is given. Serialize, Deserialize and
 * the Clone extension all go through these shared settings, so Clone is a full JSON round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace com.torbelio.Traveller
{
    /// <summary>
    /// The engine's JSON: polymorphic values carry "$type" (the engine class's short name); only
    /// engine types and plain system values can be read back. An interface value without "$type"
    /// becomes its default class (ISkill: Skill, IEquipment: Equipment, ...).
    /// </summary>
    internal static class EngineJson
    {
        private static readonly Assembly Engine = typeof(EngineJson).Assembly;
        /// <summary>
        /// Only public, non-generic classes in the data-model namespaces are considered. A short
        /// name shared by two such classes is dropped, so those classes are written and read under
        /// their full names instead.
        /// </summary>
        private static readonly Dictionary<string, Type> ShortNames = Engine.GetTypes()
            .Where(t => t.IsClass && t.IsPublic && !t.IsGenericType && IsModel(t)).GroupBy(t => t.Name).Where(g => g.Count() == 1)
            .ToDictionary(g => g.Key, g => g.First());

        private static bool IsModel(Type t) => t.Assembly == Engine && t.Namespace != null && t.Namespace.StartsWith("com.torbelio.Traveller.DataModel");

        private class Binder : ISerializationBinder
        {
            private readonly DefaultSerializationBinder _default = new DefaultSerializationBinder();

            public Type BindToType(string assemblyName, string typeName)
            {
                // A null assembly name means the "$type" held only a short name, which is looked
                // up first. Everything else goes through the default binder and the allow-list.
                if (assemblyName == null && ShortNames.TryGetValue(typeName, out var t)) return t;
                var type = _default.BindToType(assemblyName, typeName);
                // Types that resolve but are not allowed stop deserialization with an exception.
                if (!Allowed(type)) throw new JsonSerializationException("Type not allowed: " + typeName);
                return type;
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                // The short name is written only when the map points back to this exact type.
                // Otherwise the default full name is used.
                if (serializedType.Assembly == Engine && ShortNames.TryGetValue(serializedType.Name, out var t) && t == serializedType)
                { assemblyName = null; typeName = serializedType.Name; return; }
                _default.BindToName(serializedType, out assemblyName, out typeName);
            }

            private static bool Allowed(Type t)
            {
                // Arrays are judged by their element type, and generic types by every type
                // argument. For example, List<Skill> passes because its namespace is
                // System.Collections.Generic and Skill is a model type.
                if (t.IsArray) return Allowed(t.GetElementType());
                if (t.IsGenericType && !t.GetGenericArguments().All(Allowed)) return false;
                // Engine types outside the data-model namespaces are refused.
                if (t.Assembly == Engine) return IsModel(t);
                return t.IsPrimitive || t == typeof(string) || t == typeof(Guid) || t == typeof(DateTime) || t == typeof(decimal)
                       || t.Namespace == "System.Collections.Generic";
            }
        }

        private class Resolver : DefaultContractResolver
        {
            private static readonly Dictionary<Type, Type> Defaults = new Dictionary<Type, Type>
            {
                { typeof(ISkill), typeof(Skill) }, { typeof(IEquipment), typeof(Equipment) },
                { typeof(IEquipmentOption), typeof(EquipmentOption) }, { typeof(IConsumable), typeof(Ammunition) },
                { typeof(IAmmunition), typeof(Ammunition) }, { typeof(IWeapon), typeof(Weapon) },
            };

            protected override JsonContract CreateContract(Type objectType)
            {
                // A contract requested for one of these interfaces is built for its concrete
                // class, so values without "$type" can still be created.
                return Defaults.TryGetValue(objectType, out var concrete) ? base.CreateContract(concrete) : base.CreateContract(objectType);
            }
        }

        /// <summary>
        /// Auto writes "$type" only where the runtime type differs from the declared one. Replace
        /// makes collections and objects get created anew rather than filled on top of values a
        /// constructor already set.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new Binder(),
            ContractResolver = new Resolver(),
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        /// <summary>
        /// Passing typeof(T) makes T the declared type that Auto compares the runtime type against.
        /// </summary>
        public static string Serialize<T>(T value, bool indented = false) =>
            JsonConvert.SerializeObject(value, typeof(T), indented ? Formatting.Indented : Formatting.None, Settings);

        public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
    }

    public static class Extensions
    {
        /// <summary>A deep copy (through the engine's JSON); ids are kept.</summary>
        public static T Clone<T>(this T value)
        {
            // Null stays null. Anything else is serialized and read back, so only what the engine
            // JSON writes survives the copy.
            if (value == null) return default(T);
            return EngineJson.Deserialize<T>(EngineJson.Serialize(value));
        }
    }
}
