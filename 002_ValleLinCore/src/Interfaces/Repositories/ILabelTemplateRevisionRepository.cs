/*
 * Declares read-only queries over label template revisions: every revision of a template, its
 * current one, or one picked by revision number.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>
    /// Read-side of the label-template revision history.
    /// </summary>
    public interface ILabelTemplateRevisionRepository
    {
        List<LabelTemplateRevision> GetByTemplate(int templateId);
        LabelTemplateRevision? GetCurrent(int templateId);
        LabelTemplateRevision? GetByTemplateAndRevision(int templateId, int revision);
    }
}
