/*
 * Defines the UNET messages exchanged between the two players: a name and PNG avatar for
 * connection and server info, an access reply with the party type, a card move with its possible
 * answers, the cards dealt to both players, and two signals with no payload. Card id lists travel
 * as one space-separated string that is split again on reading, so ids cannot contain spaces. Each
 * Serialize writes its fields in the order its Deserialize reads them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using PirraGameModel;

public class ConnectionRequest : MessageBase
{
    public string Name;
    public byte[] Image;

    public ConnectionRequest()
    {
    }

    public override void Deserialize(NetworkReader reader)
    {
        Name = reader.ReadString();

        // WriteBytesFull writes a length prefix before the bytes, and ReadBytesAndSize reads that
        // form back.
        Image = reader.ReadBytesAndSize();

        Debug.Log("Reading bytes");
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Name);
        writer.WriteBytesFull(Image);

        Debug.Log("Writing bytes");
    }
}

public class ServerDatasMessage : MessageBase
{
    public string Name;
    public byte[] Image;

    public ServerDatasMessage()
    {
    }

    public override void Deserialize(NetworkReader reader)
    {
        Name = reader.ReadString();

        Image = reader.ReadBytesAndSize();

        Debug.Log("Reading bytes");
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Name);
        writer.WriteBytesFull(Image);

        Debug.Log("Writing bytes");
    }
}

public class ConnectionAccessMessage : MessageBase
{
    public bool Access;
    /// <summary>
    /// -1 remains in DenyConnection replies, since the server sets PartyType only when it grants
    /// access.
    /// </summary>
    public int PartyType = -1;

    public ConnectionAccessMessage()
    {
    }

    public override void Deserialize(NetworkReader reader)
    {
        Access = reader.ReadBoolean();
        PartyType = reader.ReadInt32();

        Debug.Log("Reading bytes");
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Access);
        writer.Write(PartyType);

        Debug.Log("Writing bytes");
    }
}

// Возможные варианты для играка 
// null - Нет карт - игрок сам выбирает карту 
// {} - сообщение пустое следовательно ход переходит к следующему игроку он выбирает карту на свое усмотрение
// {q1... qn} - карты, которыми можно отбить карту которой походил игрок.  
public class MarchMessage: MessageBase
{
    // сыграный игроком id картой который мы смогли побить
    public string CardId;
    // Список карт которыми можно побить данный ход
    public List<string> variant = new List<string>();

    public MarchMessage()
    {
    }

    public void setVariant(List<string> variant)
    {
        this.variant = variant;
    }

    public override void Deserialize(NetworkReader reader)
    {
        CardId = reader.ReadString();

        string vChainId = reader.ReadString();
        // RemoveEmptyEntries drops the trailing space that Serialize adds: "c1 c2 " gives [c1,
        // c2], and an empty string gives an empty list.
        string[] vIds = vChainId.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        // The variant list is cleared first, so any list from the constructor or setVariant is
        // replaced by the received ids.
        variant.Clear();
        foreach (string vid in vIds)
        {
            variant.Add(vid);
        }

        foreach (string stringId in variant)
        {
            Debug.Log("Deserializing: " + stringId);
        }
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(CardId);

        string vChainId = string.Empty;
        foreach (string vid in variant)
        {
            // Each id is followed by a space, so two ids give "a b " and an empty list gives an
            // empty string.
            vChainId = vChainId + vid + " ";
        }
        Debug.Log("Serializing: " + vChainId);
        writer.Write(vChainId);
    }
}

public class CrupierDistributionMessage : MessageBase
{
    // Карты которые для первого юзера 
    public List<string> firstPlayerCards;

    // Карты которые для второго юзера
    public List<string> secondPlayerCards;

    public CrupierDistributionMessage()
    {

    }

    /// <summary>
    /// Joins ids the same way as MarchMessage, so ["1", "2"] becomes "1 2 ".
    /// </summary>
    public string convert(List<string> cards)
    {
        string idchain = string.Empty;

        foreach (string id in cards)
        {
            idchain = idchain + id + " ";
        }

        return idchain;
    }

    public List<string> parseToList(string cardIdSeq)
    {
        string[] ids = cardIdSeq.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        List<string> result = new List<string>();

        foreach (string id in ids)
        {
            result.Add(id);
        }

        return result;
    }

    public override void Deserialize(NetworkReader reader)
    {
        string firstChain = reader.ReadString();
        firstPlayerCards = parseToList(firstChain);

        string secondChain = reader.ReadString();
        secondPlayerCards = parseToList(secondChain);
    }

    /// <summary>
    /// Both lists must be non-null, since each one is converted; the first player's chain is
    /// written first to match Deserialize.
    /// </summary>
    public override void Serialize(NetworkWriter writer)
    {
        string firstChain = convert(firstPlayerCards);
        string secondChain = convert(secondPlayerCards);

        writer.Write(firstChain);
        writer.Write(secondChain);
    }
}

/// <summary>
/// Has no fields, so the message type alone carries the meaning.
/// </summary>
public class EmptyMessage : MessageBase
{
    public EmptyMessage()
    {
        
    }
}

public class LeftGameMessage : MessageBase
{
    public LeftGameMessage()
    {
        
    }
}
