/*
 * Drives a support-ticket form. On enable it subscribes to server messages and requests the
 * current ticket, then fills the form and the per-type reference lists from the Ticket reply.
 * Picking a ticket type rebuilds the reference dropdown from the matching list, and SendTicket
 * packs the form and the chosen reference id into a TicketSave message. OnDisable removes the
 * subscription and the dropdown listener that OnEnable adds.
 */
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib;
using LiteNetLib.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TicketPage : MonoBehaviour
{
	public InputField Answer;
	public InputField Subject;
	public InputField Body;
	public Text Status;
	public Button SendButt;
	public Dropdown TicketTypeDropdown;
	public Dropdown ReferenceItemDropdown;

	private List<string> lastGames = new List<string>();
	private List<string> lastTransactions = new List<string>();
	private List<string> lastPaybacks = new List<string>();
	/// <summary>
	/// SendTicket looks up the id at the position of the reference dropdown's selected index.
	/// </summary>
	private List<long> referenceIds = new List<long>();

	private Dictionary<TicketType, string> ticketTypeNames = new Dictionary<TicketType, string>
	{
		{ TicketType.General, "عمومی" },
		{ TicketType.Game, "بازی" },
		{ TicketType.Transaction, "تراکنش" },
		{ TicketType.Payback, "برداشت" }
	};

	private void OnEnable()
	{
		// The handler is subscribed before the request goes out, so the Ticket reply reaches it.
		Network.Instance.ServerIncomeMessageEvent += Listener_NetworkReceiveEvent;
		Network.Instance.SendMessage(MessageTag.Ticket, null);

		Answer.enabled = false;

		TicketTypeDropdown.ClearOptions();
		TicketTypeDropdown.AddOptions(new List<string>(ticketTypeNames.Values));
		TicketTypeDropdown.onValueChanged.AddListener(OnTicketTypeChanged);

		ReferenceItemDropdown.transform.parent.gameObject.SetActive(false);
		ReferenceItemDropdown.ClearOptions();
	}

	private void OnDisable()
	{
		Network.Instance.ServerIncomeMessageEvent -= Listener_NetworkReceiveEvent;
		TicketTypeDropdown.onValueChanged.RemoveListener(OnTicketTypeChanged);
	}

	private void Listener_NetworkReceiveEvent(MessageTag messageTag, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
	{
		if (messageTag == MessageTag.Ticket)
		{
			// Fields are read in the order the reply carries them: status first, then subject,
			// body and answer only when the status isn't Empty, then three string arrays and the
			// id array.
			TicketStatus status = (TicketStatus)reader.GetShort();
			if (status != TicketStatus.Empty)
			{
				string subject = reader.GetString();
				string body = reader.GetString();
				string answer = reader.GetString();

				Subject.text = subject;
				Body.text = body;
				Answer.text = answer;

				Subject.enabled = true;
				Body.enabled = true;

				Status.text = status == TicketStatus.Readed ? "وضعیت پیام: خوانده شده" : "وضعیت پیام: خوانده نشده";
			}

			// Sending is enabled even when no ticket exists yet.
			SendButt.enabled = true;

			lastGames = new List<string>(reader.GetStringArray());
			lastTransactions = new List<string>(reader.GetStringArray());
			lastPaybacks = new List<string>(reader.GetStringArray());

			referenceIds = new List<long>(reader.GetLongArray());
		}
	}

	private void OnTicketTypeChanged(int index)
	{
		ReferenceItemDropdown.ClearOptions();

		// The dropdown index is cast straight to TicketType, so the dropdown's option order must
		// match the enum's numeric values.
		TicketType selectedType = (TicketType)index;
		ReferenceItemDropdown.transform.parent.gameObject.SetActive(selectedType != TicketType.General);

		List<string> options = new List<string>();
		switch (selectedType)
		{
			case TicketType.Game:
				options = lastGames;
				break;
			case TicketType.Transaction:
				options = lastTransactions;
				break;
			case TicketType.Payback:
				options = lastPaybacks;
				break;
		}

		// A placeholder entry keeps the dropdown from being empty.
		if (options.Count == 0)
		{
			options.Add("هیچ موردی برای انتخاب وجود ندارد");
		}

		ReferenceItemDropdown.AddOptions(options);
		ReferenceItemDropdown.interactable = true;
	}

	public void SendTicket()
	{
		NetDataWriter writer = new NetDataWriter();
		writer.Put(Subject.text);
		writer.Put(Body.text);
		writer.Put(((TicketType)TicketTypeDropdown.value).ToString());
		// An index outside the id list sends 0. For example, with two ids and a value of 2, the id
		// sent is 0.
		writer.Put(ReferenceItemDropdown.value >= 0 && ReferenceItemDropdown.value < referenceIds.Count 
			? referenceIds[ReferenceItemDropdown.value] : 0L);

		Network.Instance.SendMessage(MessageTag.TicketSave, writer);
	}
}
