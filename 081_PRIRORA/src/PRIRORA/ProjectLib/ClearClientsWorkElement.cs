/*
 * Groups the clearing of a set of proxy clients under one work element. AddClients orders the
 * clients with front panels first and creates the child elements for each client. DoTheWork runs
 * those children in order and then logs which clients were cleared. The wait behaviour is passed
 * on to each clear child. The data behaviour decides whether data-originator clients also get
 * their temporary service directories deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{

  /// <summary>Clear the data of the proxy clients</summary>
  public class ClearClientsWorkElement : WorkElement
  {
    /// <summary>
    /// This stays null until AddClients runs; DoTheWork relies on that to detect an element that
    /// was never given clients.
    /// </summary>
    private List<ProxyClient> proxyClients;
    private readonly ClearWaitBehaviour clearWaitBehaviour;
    private readonly ClearDataBehaviour clearDataBehaviour;

    public ClearClientsWorkElement(int jobId, string description, List<ProxyClient> clientsToClear,
      ClearWaitBehaviour waitBehaviour, ClearDataBehaviour dataBehaviour) :
        base(jobId, description)
    {
      clearWaitBehaviour = waitBehaviour;
      clearDataBehaviour = dataBehaviour;
      AddClients(clientsToClear);
    }

    /// <summary>
    /// No clients are attached here, so a derived class must call AddClients before the element
    /// runs, or DoTheWork throws InvalidOperationException.
    /// </summary>
    public ClearClientsWorkElement(int jobId, string description,
      ClearWaitBehaviour waitBehaviour, ClearDataBehaviour dataBehaviour) :
        base(jobId, description)
    {
      clearWaitBehaviour = waitBehaviour;
      clearDataBehaviour = dataBehaviour;
    }

    public ClearClientsWorkElement(WorkElement parentElement, string description, List<ProxyClient> clientsToClear,
      ClearWaitBehaviour waitBehaviour, ClearDataBehaviour dataBehaviour) :
        base(parentElement, description)
    {
      clearWaitBehaviour = waitBehaviour;
      clearDataBehaviour = dataBehaviour;
      AddClients(clientsToClear);
    }

    /// <summary>
    /// This reads clearDataBehaviour and clearWaitBehaviour, so callers must set both first; each
    /// constructor assigns them before calling this.
    /// </summary>
    protected void AddClients(List<ProxyClient> clients)
    {
      proxyClients = clients;

      // order the proxies so that front panel clients come first
      proxyClients = proxyClients.OrderByFrontPanelsFirst();
      foreach (ProxyClient client in proxyClients)
      {
        // For a data-originator client under ClearClientAndFsData, the delete-directories child is
        // created before that client's clear child, so its file data is removed first.
        if (clearDataBehaviour == ClearDataBehaviour.ClearClientAndFsData && client.Details.CommandBehaviour == ClientDataBehaviour.DataOriginator)
        {
          new global::Project.DeleteTempServiceDirsWorkElement(this, $"Clear file data for {client.Details?.ToString()}", client);
        }
        new global::Project.ClearProxyClientWorkElement(this, $"Clear proxy client {client.Details?.ToString()}", client, clearWaitBehaviour);
      }
    }

    protected override void DoTheWork()
    {
      if (proxyClients != null)
      {
        foreach (WorkElement we in ChildList)
        {
          we.Run();
        }
        // This entry is added only after every child has run without throwing, and it names all
        // clients from the ordered list.
        FeedbackData.Add(new ClientModificationLogData
        {
          ModificationType = Modification.Clear,
          DataModificationTime = DateTime.Now,
          ModifiedClientNames = proxyClients.Select(t => t.Details.TagName).ToList()
        });
      }
      else
      {
        throw new InvalidOperationException("No proxy clients have been specified to clear!");
      }
    }
  }
}
