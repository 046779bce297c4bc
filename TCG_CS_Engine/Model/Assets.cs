/*
 * Defines the asset model that the DataManager stores, parses and searches: the IAsset contract, a
 * base class that gives each asset its own Guid and manages its child list, tags kept as
 * lowercased names and written to JSON as plain strings, binary and container assets, and a
 * licence token whose values only the JSON reader can fill in. DataManager names each user file
 * after the asset's Id and walks Children when a lookup asks for child assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace com.torbelio.Traveller.DataModel
{
    public interface IDescribable
    {
        string Name { get; set; }
        string Description { get; set; }
    }

    /// <summary>Anything the DataManager stores: an id, an owner, tags and child assets.</summary>
    public interface IAsset : IDescribable
    {
        Guid Id { get; set; }
        string UserID { get; set; }
        List<AssetTag> Tags { get; }
        List<IAsset> Children { get; }
        void AddChild(IAsset child);
        bool RemoveChild(IAsset child);
        void UpdateChild(IAsset child);
    }

    /// <summary>
    /// A tag on an asset. Tags compare by name, ignoring case; a few spellings name one tag
    /// (Picture = IMAGE, Portrait = THUMBNAIL). default(AssetTag) is the empty tag.
    /// </summary>
    [JsonConverter(typeof(AssetTagConverter))]
    public struct AssetTag : IEquatable<AssetTag>
    {
        public readonly string Name;
        /// <summary>
        /// A null or empty name is stored as null, so new AssetTag("") equals default(AssetTag);
        /// other names are lowercased, so new AssetTag("Avatar") == AVATAR.
        /// </summary>
        public AssetTag(string name) { Name = string.IsNullOrEmpty(name) ? null : name.ToLowerInvariant(); }

        public static readonly AssetTag AVATAR = new AssetTag("avatar");
        public static readonly AssetTag IMAGE = new AssetTag("image");
        public static readonly AssetTag THUMBNAIL = new AssetTag("thumbnail");
        public static readonly AssetTag IMAGESOFT = new AssetTag("imagesoft");
        public static readonly AssetTag OVERRIDE_MESH = new AssetTag("override_mesh");
        public static readonly AssetTag PRIVATE = new AssetTag("private");
        public static readonly AssetTag Jpeg = new AssetTag("jpeg");
        public static readonly AssetTag UsableForPdfGeneration = new AssetTag("usableforpdfgeneration");

        public bool Equals(AssetTag other) => Name == other.Name;
        public override bool Equals(object obj) => obj is AssetTag t && Equals(t);
        /// <summary>
        /// A null name hashes to 0, which keeps the hash in step with Equals for the empty tag.
        /// </summary>
        public override int GetHashCode() => Name == null ? 0 : Name.GetHashCode();
        public static bool operator ==(AssetTag a, AssetTag b) => a.Equals(b);
        public static bool operator !=(AssetTag a, AssetTag b) => !a.Equals(b);
        public override string ToString() => Name ?? string.Empty;
    }

    public class AssetTagConverter : JsonConverter<AssetTag>
    {
        public override void WriteJson(JsonWriter writer, AssetTag value, JsonSerializer serializer) => writer.WriteValue(value.Name);
        /// <summary>
        /// A JSON value that is not a string, such as a number or null, is read as the empty tag.
        /// </summary>
        public override AssetTag ReadJson(JsonReader reader, Type objectType, AssetTag existingValue, bool hasExistingValue, JsonSerializer serializer)
            => new AssetTag(reader.Value as string);
    }

    public abstract class AssetBase : IAsset
    {
        /// <summary>
        /// Each new asset starts with a fresh Guid; when one is read from JSON, the stored Id
        /// replaces it.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public string UserID { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public List<AssetTag> Tags { get; set; } = new List<AssetTag>();
        public List<IAsset> Children { get; set; } = new List<IAsset>();

        public void AddChild(IAsset child)
        {
            // A null child, or one already in the list, is left out, so adding the same child
            // twice keeps one entry.
            if (child != null && !Children.Contains(child)) Children.Add(child);
        }

        public bool RemoveChild(IAsset child)
        {
            // The same instance is removed first; failing that, every child with the same Id goes,
            // so a copy read back from JSON still removes the original.
            return Children.Remove(child) || Children.RemoveAll(c => c.Id == child.Id) > 0;
        }

        /// <summary>Replaces the child with the same id, or adds it when there is none.</summary>
        public void UpdateChild(IAsset child)
        {
            // With children [A, B], a child carrying B's Id replaces B at index 1; a new Id is
            // added at the end.
            int i = Children.FindIndex(c => c.Id == child.Id);
            if (i < 0) Children.Add(child); else Children[i] = child;
        }

        public override string ToString() => Name ?? GetType().Name;
    }

    public static class AssetExtensions
    {
        /// <summary>Children of type T carrying every given tag.</summary>
        public static IEnumerable<T> GetChildren<T>(this IAsset asset, params AssetTag[] tags)
        {
            if (asset == null || asset.Children == null) return Enumerable.Empty<T>();
            // With no tags, All is true for every child, so each child of type T is returned.
            tags = tags ?? new AssetTag[0];
            // The cast holds because Children only holds IAssets; ToList returns a snapshot that
            // later child changes do not alter.
            return asset.Children.OfType<T>().Where(c => tags.All(t => ((IAsset)c).Tags.Contains(t))).ToList();
        }
    }

    public abstract class BinaryAssetBase : AssetBase
    {
        public byte[] Contents { get; set; }
    }

    public class NonLicensedBinaryAsset : BinaryAssetBase
    {
        public static NonLicensedBinaryAsset CreateFrom(byte[] contents, string userId, params AssetTag[] tags)
        {
            var a = new NonLicensedBinaryAsset { Contents = contents, UserID = userId };
            // A null tag array adds no tags.
            a.Tags.AddRange(tags ?? new AssetTag[0]);
            return a;
        }
    }

    public class LicensedBinaryAsset : BinaryAssetBase { }

    public class NonLicensedAssetContainer<T> : AssetBase
    {
        public NonLicensedAssetContainer() { }
        public NonLicensedAssetContainer(string userId) { UserID = userId; }
        public List<T> Contents { get; set; } = new List<T>();
    }

    /// <summary>
    /// Proof of a purchase. Only the licence server can issue one, as a licensed asset; nothing
    /// in this engine creates one.
    /// </summary>
    public sealed class ProductLicenseToken : AssetBase
    {
        /// <summary>
        /// The private constructor and the private setters marked JsonProperty let the JSON reader
        /// build and fill a token that no other code can create or change.
        /// </summary>
        [JsonConstructor]
        private ProductLicenseToken() { }
        [JsonProperty] public string Contents { get; private set; }
        [JsonProperty] public string ProductId { get; private set; }
        [JsonProperty] public string[] AddressableLabels { get; private set; }
    }
}
