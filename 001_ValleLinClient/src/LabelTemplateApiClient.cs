/*
 * Two HTTP clients: one reads and writes label templates, the other only reads their revisions. A
 * template save picks PUT or POST from the id, and no revision is created from here.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Client;

public sealed class LabelTemplateApiClient : ApiClientBase, ILabelTemplateRepository
{
    public LabelTemplateApiClient(HttpClient http) : base(http) { }

    public List<LabelTemplate> GetAll() => GetList<LabelTemplate>("api/labeltemplates");
    public LabelTemplate GetById(int templateId) => Get<LabelTemplate>($"api/labeltemplates/{templateId}");
    public List<LabelTemplate> GetByCategory(string category) => GetList<LabelTemplate>($"api/labeltemplates/category/{category}");

    /// <summary>
    /// A positive id counts as an existing template and is sent with PUT to its own route. An id of
    /// zero or below is posted as new, and the returned id is copied back. If the server returns
    /// null, the id stays unchanged.
    /// </summary>
    public void Save(LabelTemplate template)
    {
        if (template.LabelTemplateId > 0)
            Put($"api/labeltemplates/{template.LabelTemplateId}", template);
        else
        {
            var saved = PostReturn<LabelTemplate, LabelTemplate>("api/labeltemplates", template);
            if (saved != null) template.LabelTemplateId = saved.LabelTemplateId;
        }
    }

    public void Delete(int templateId) => Delete($"api/labeltemplates/{templateId}");
}

/// <summary>
/// A read-only client: it lists a template's revisions, fetches the current one, or fetches one
/// revision by number.
/// </summary>
public sealed class LabelTemplateRevisionApiClient : ApiClientBase, ILabelTemplateRevisionRepository
{
    public LabelTemplateRevisionApiClient(HttpClient http) : base(http) { }

    public List<LabelTemplateRevision> GetByTemplate(int templateId) =>
        GetList<LabelTemplateRevision>($"api/labeltemplaterevisions/template/{templateId}");

    public LabelTemplateRevision GetCurrent(int templateId) =>
        Get<LabelTemplateRevision>($"api/labeltemplaterevisions/template/{templateId}/current");

    public LabelTemplateRevision GetByTemplateAndRevision(int templateId, int revision) =>
        Get<LabelTemplateRevision>($"api/labeltemplaterevisions/template/{templateId}/revision/{revision}");
}
