using VELTETOR.Utils.Metadata;
using System;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Utils;

/// <summary>
/// Methods for work with custom metadata.
/// </summary>
public static class ICustomMetadataProviderExtension
{
    /// <param name="provider">Custom metadata provider.</param>
    /// <returns><paramref name="provider"/>.</returns>
    /// <inheritdoc cref="ElrivioArgumentException.ThrowIfNull(object?, string, string?)"/>
    [MemberNotNull()]
    private static CustomMetadata GetReadWriteMetadata(ICustomMetadataProvider provider)
    {
        // Null checks run before the provider is called; a null provider throws from
        // ElrivioArgumentException.
        ElrivioArgumentException.ThrowIfNull(provider);

        CustomMetadata? metadata = provider.GetCustomMetadata(CustomMetadataRequest.ReadWrite);
        // A write request must get an instance; a missing one throws here, whereas a read request
        // treats null as "no metadata".
        if (metadata == null)
        {
            throw new InvalidOperationException($"ICustomMetadataProvider '{provider}' returned null in the GetCutomMetadata(CustomMetadataOperation.ReadWrite) method!");
        }

        return metadata;
    }

    /// <param name="provider">Custom metadata provider.</param>
    /// <returns><paramref name="provider"/>.</returns>
    /// <inheritdoc cref="ElrivioArgumentException.ThrowIfNull(object?, string, string?)"/>
    private static CustomMetadata? GetReadMetadata(ICustomMetadataProvider provider)
    {
        ElrivioArgumentException.ThrowIfNull(provider);
        return provider.GetCustomMetadata(CustomMetadataRequest.Read);
    }

    /// <summary>
    /// Sets <paramref name="key"/> and <paramref name="value"/> to the <see cref="CustomMetadata"/>
    /// provided by <see cref="ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest)"/> with
    /// <see cref="CustomMetadataRequest.ReadWrite"/> parameter, which means that read / write is requested.
    /// 
    /// In case it is not possible to set value to the <see cref="CustomMetadata"/>, an exception will be thrown,
    /// some implementation may not provide <see cref="CustomMetadata"/> for all <see cref="CustomMetadataRequest"/> requests!
    /// </summary>
    /// <remarks>
    /// For the creation of new <see cref="CustomMetadata"/>, it is better to use existing instance and to call
    /// <see cref="CustomMetadata.GetValue{T}(string, T, bool)"/> with the last parameter set to
    /// <see langword="true"/>. This will create the metadata.
    /// </remarks>
    /// <param name="provider">Custom metadata provider.</param>
    /// <param name="key">Key.</param>
    /// <param name="value">See <see cref="CustomMetadata.SetValue(string, object?)"/> for more information.</param>
    /// <exception cref="InvalidOperationException">
    /// Thrown in case <paramref name="provider"/> <see cref="ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest)"/>
    /// return <see langword="null"/>!
    /// </exception>
    public static void SetMetadataValue(this ICustomMetadataProvider provider, string key, object? value = null)
    {
        GetReadWriteMetadata(provider).SetValue(key, value);
    }

    /// <summary>
    /// Gets <see cref="CustomMetadata"/> provided by 
    /// <see cref="ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest)"/> with
    /// and tries to get value from it for the <paramref name="key"/> and returns it or returns <paramref name="defaultValue"/>
    /// in case not value is found or not type is different them requested type (in this case value is null).
    /// 
    /// Parameter <paramref name="addDefaultValueIfNotFound"/> defines, weather <paramref name="defaultValue"/>
    /// should be added as a new value in case the value is not found.
    /// In this case <see cref="CustomMetadataRequest.ReadWrite"/> is used for <see cref="ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest)"/>
    /// method and more importantly an exception is thrown in the <see cref="GetMetadataValue{T}(ICustomMetadataProvider, string, T, bool)"/>
    /// is not possible to set (create) new value!
    /// </summary>
    /// <typeparam name="T">Requested value type.</typeparam>
    /// <param name="provider">Custom metadata provider.</param>
    /// <param name="defaultValue">Default value to return in the value to return is nout found in the metadata.</param>
    /// <param name="key">Key.</param>
    /// <param name="addDefaultValueIfNotFound">
    /// See <see cref="GetMetadataValue{T}(ICustomMetadataProvider, string, T, bool)"/> description.
    /// </param>
    /// <returns>Found value.</returns>
    public static T? GetMetadataValue<T>(this ICustomMetadataProvider provider, string key, T? defaultValue = default, bool addDefaultValueIfNotFound = false)
    {
        if (addDefaultValueIfNotFound)
        {
            // Asking to add the default needs write access, so this path throws when the provider
            // returns no writable metadata.
            return GetReadWriteMetadata(provider).GetValue(key, defaultValue, true);
        }
        
        CustomMetadata? metadata = GetReadMetadata(provider);
        // With no metadata to read, defaultValue is returned without any error.
        return metadata != null
            ? metadata.GetValue(key, defaultValue)
            : defaultValue;
    }

    /// <summary>
    /// Gets <see cref="CustomMetadata"/> provided by 
    /// <see cref="ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest)"/> with
    /// <see cref="CustomMetadataRequest.Read"/>.
    /// Then it tries to read value from the <see cref="CustomMetadata"/> and sets the result to the <paramref name="value"/>.
    /// </summary>
    /// <param name="provider">Custom metadata provider.</param>
    /// <param name="key">Key.</param>
    /// <param name="value">See <see cref="CustomMetadata.TryGetValue{T}(string, out System.Nullable{T})"/> description.</param>
    /// <returns>See <see cref="CustomMetadata.TryGetValue{T}(string, out System.Nullable{T})"/> description.</returns>
    public static bool TryGetMetadataValue<T>(this ICustomMetadataProvider provider, string key, out T? value)
    {
        CustomMetadata? metadata = GetReadMetadata(provider);
        if (metadata == null)
        {
            value = default;
            return false;
        }

        // value comes from metadata.TryGetValue; the early return above sets it to default when
        // there is no metadata.
        return metadata.TryGetValue(key, out value);
    }

    /// <summary>
    /// Gets <see cref="CustomMetadata"/> provided by 
    /// <see cref="ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest)"/> with
    /// <see cref="CustomMetadataRequest.Read"/> and returns result of the
    /// <see cref="CustomMetadata.RemoveValue(string)"/>. In case there is no value for
    /// <paramref name="key"/>, <see langword="false"/> is returned.
    /// </summary>
    /// <remarks>
    /// Read request (without the write) is used, because it is enough when the value doesn't exist. 
    /// This may not be possible when the write would be used because there may exist another value
    /// with the same meaning and the same meaning must be determined from the name of the key
    /// on already defined <see cref="CustomMetadata"/> instance.
    /// </remarks>
    /// <param name="provider">Custom metadata provider.</param>
    /// <param name="key">Key.</param>
    /// <returns><see langword="false"/> in case <see cref="CustomMetadata"/> is <see langword="null"/>, else see <see cref="CustomMetadata.RemoveValue(string)"/>.</returns>
    public static bool RemoveMetadataValue(this ICustomMetadataProvider provider, string key)
    {
        // == true turns the null from a missing metadata instance into false.
        return GetReadMetadata(provider)?.RemoveValue(key) == true;
    }

    /// <summary>
    /// Gets <see cref="CustomMetadata"/> provided by 
    /// <see cref="ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest)"/> with
    /// <see cref="CustomMetadataRequest.Read"/> and returns result of the
    /// <see cref="CustomMetadata.HasValue(string)"/>.
    /// </summary>
    /// <param name="provider">Custom metadata provider.</param>
    /// <param name="key">Key.</param>
    /// <returns><see langword="false"/> in case <see cref="CustomMetadata"/> is <see langword="null"/>, else see <see cref="CustomMetadata.HasValue(string)"/>.</returns>
    public static bool HasMetadataValue(this ICustomMetadataProvider provider, string key)
    {
        return GetReadMetadata(provider)?.HasValue(key) == true;
    }
}
