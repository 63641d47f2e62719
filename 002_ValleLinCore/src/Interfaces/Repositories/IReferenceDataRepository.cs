/*
 * Declares access to shared reference lists: units of measure, container types and categories,
 * plus adding count and purchase unit definitions.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IReferenceDataRepository
    {
        List<UnitOfMeasure> GetAllUoms();
        List<string> GetAllContainerTypes();
        List<ContainerTypeDefinition> GetContainerTypeDefinitions();
        void AddContainerType(ContainerTypeDefinition definition);
        /// <summary>
        /// The original name picks the entry to update, apart from the new definition, so the
        /// definition's name may differ from it.
        /// </summary>
        void UpdateContainerType(string originalName, ContainerTypeDefinition definition);
        void DeleteContainerType(string name);
        void AddCountPurchaseUom(CountPurchaseUomDefinition definition);
        List<string> GetAllCategories();
        void AddCategory(string name);
        /// <summary>
        /// Categories are kept as plain strings, so a rename is keyed by the old text.
        /// </summary>
        void RenameCategory(string oldName, string newName);
        void DeleteCategory(string name);
    }
}
