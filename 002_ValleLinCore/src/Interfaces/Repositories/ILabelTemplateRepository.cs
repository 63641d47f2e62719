/*
 * Declares storage for label templates, listable whole or by category. GetById is declared
 * nullable, so callers must handle a missing template.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ILabelTemplateRepository
    {
        List<LabelTemplate> GetAll();
        LabelTemplate? GetById(int templateId);
        List<LabelTemplate> GetByCategory(string category);
        void Save(LabelTemplate template);
        void Delete(int templateId);
    }
}
