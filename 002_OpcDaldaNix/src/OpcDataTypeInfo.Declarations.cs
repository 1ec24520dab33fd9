namespace Opc.DaldaNix
{
    /// <summary>
    /// The members of a data type info that its derived infos override: how the type is declared,
    /// whether it is a union, whether it is published in a dictionary and how its enum is modelled.
    /// </summary>
    public abstract partial class OpcDataTypeInfo
    {
        #region Properties

        /// <summary>
        /// Gets how the type is declared; a plain info is declared inline.
        /// </summary>
        public virtual OpcDataTypeDeclarations Declarations
        {
            get { return OpcDataTypeDeclarations.Inline; }
        }

        /// <summary>
        /// Gets a value indicating whether the type is a union; a plain info is none.
        /// </summary>
        public virtual bool IsUnion
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the type is published in a dictionary; a plain info is
        /// when it is a structured type, as the dictionary node describes those.
        /// </summary>
        internal virtual bool IsPublished
        {
            get { return this.IsStruct; }
        }

        /// <summary>
        /// Gets the type this type is an alias of; a plain info aliases none.
        /// </summary>
        internal virtual OpcDataTypeInfo AliasTarget
        {
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether the declarations of the type include a description.
        /// </summary>
        internal bool HasDescription
        {
            get { return (this.Declarations & OpcDataTypeDeclarations.Description) == OpcDataTypeDeclarations.Description; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets how the enum of the type is modelled; a plain info uses the default model.
        /// </summary>
        internal virtual OpcEnumType GetEnumType()
        {
            return OpcEnumType.Default;
        }

        #endregion
    }
}
