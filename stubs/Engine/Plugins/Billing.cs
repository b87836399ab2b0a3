// Stand-in for the billing plug-ins: GooglePlayIAB, TWMStoreIAP and the IAppStore mark.
using System;
using System.Collections.Generic;
using UnityEngine;

// What the store bridge reports to (the game's AppStore object carries it).
public interface IAppStore
{
}

// There is no store here. Like the native store, the answer comes as a message to the game's
// "AppStore" object on a later frame: a purchase comes back refused (PurchaseFailed) unless a
// test has set NextPurchasePaid, which pays that one purchase (PurchaseSuccessful with a
// receipt code the game server still has to verify). A product query answers with the store's
// listing of it ("id:price:currency", QueryItemSuccess): the store sells the rows of the game's
// Shop table paid in real money (Money 1) at their SPPrice; any other product answers RequestFailed.
sealed class StoreAnswers
{
    readonly Queue<Action> m_pending = new Queue<Action>();
    int m_iReceipts;

    public void Purchase(string store, string productID, bool paid)
    {
        Debug.Log(store + ": purchase of " + productID + (paid ? " paid" : " refused"));
        if (paid) Send("PurchaseSuccessful", store + ":" + productID + ":" + (++m_iReceipts));
        else Send("PurchaseFailed", null);
    }

    public void Send(string message, string value)
    {
        m_pending.Enqueue(() =>
        {
            GameObject receiver = GameObject.Find("AppStore");
            if (receiver != null) receiver.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            else Debug.LogWarning("store answer " + message + " has no AppStore object to go to");
        });
    }

    public void Query(string productID)
    {
        TextAsset table = Resources.Load("Table/Shop") as TextAsset;
        foreach (string line in table == null ? new string[0] : table.text.Split('\n'))
        {
            string[] row = line.TrimEnd('\r').Split('\t');
            if (row.Length > 11 && row[9] == "1" && productID.Length > 2 && productID.Substring(2) == row[0])
            {
                Send("QueryItemSuccess", productID + ":$" + row[11] + ":$");
                return;
            }
        }
        Send("RequestFailed", null);
    }

    public void Later(Action action)
    {
        m_pending.Enqueue(action);
    }

    public void Deliver()
    {
        int count = m_pending.Count;
        while (count-- > 0) m_pending.Dequeue()();
    }
}

public class GooglePlayIAB : MonoBehaviour
{
    public static string PublicKey = string.Empty;
    public static bool NextPurchasePaid;

    public Action onEventSetupFinished;
    readonly StoreAnswers m_answers = new StoreAnswers();

    public void Initialize()
    {
        m_answers.Later(() => onEventSetupFinished?.Invoke());
    }

    public void queryProduct(string productID)
    {
        m_answers.Query(productID);
    }

    public void PurchaseItem(string productID)
    {
        bool paid = NextPurchasePaid;
        NextPurchasePaid = false;
        m_answers.Purchase("googleplay", productID, paid);
    }

    void Update()
    {
        m_answers.Deliver();
    }
}

public class TWMStoreIAP : MonoBehaviour
{
    public static bool NextPurchasePaid;

    readonly StoreAnswers m_answers = new StoreAnswers();

    public void Initialize()
    {
    }

    public void PurchaseItem(string productID)
    {
        bool paid = NextPurchasePaid;
        NextPurchasePaid = false;
        m_answers.Purchase("twm", productID, paid);
    }

    void Update()
    {
        m_answers.Deliver();
    }
}
