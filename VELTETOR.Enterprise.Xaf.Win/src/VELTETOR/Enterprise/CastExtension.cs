namespace VELTETOR.Enterprise
{
    public static class CastExtension
    {
        /// <summary>
        /// The object as <typeparamref name="T"/>, or null when it is not one.
        /// </summary>
        public static T cast<T>(this object obj) where T : class => obj as T;
    }
}
