<%@ WebHandler Language="C#" Class="NotesHandler" %>

using System.Web;
using NHibernate.Criterion;
using Obvovia.Orm.EntityBroker;
using Example.Entities;

// stores a note when the query string gives ?text=..., then lists the stored notes
public class NotesHandler : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        EntityDaoBroker<Note> dao = new EntityDaoBroker<Note>();

        string text = context.Request.QueryString["text"];
        if (!string.IsNullOrEmpty(text))
            dao.Create(new Note { Text = text });

        context.Response.ContentType = "text/plain";
        foreach (Note note in dao.FindAll(new Order[] { Order.Asc("Id") }))
            context.Response.Write(note.Id + " " + note.Text + "\n");
    }
}
