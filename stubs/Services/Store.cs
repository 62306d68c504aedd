// Stand-in for in-app billing and the MolPay PIN payment: every purchase answers unpaid, unless a
// test's own call (SetNextPurchaseSucceeds / SetNextPaymentSucceeds) lets the next one succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseResult
{
	public bool IsSuccess;
}

public class StoreService
{
	public List<string> Purchases = new List<string>();
	bool m_nextSucceeds;
	MolPayStoreManager m_molPay = new MolPayStoreManager();

	public void SetNextPurchaseSucceeds() { m_nextSucceeds = true; }

	public void BuyItem(string _product, Transform _parent, Action<PurchaseResult> _complete = null)
	{
		Purchases.Add(_product);
		PurchaseResult r = new PurchaseResult { IsSuccess = m_nextSucceeds };
		m_nextSucceeds = false;
		if (_complete != null) _complete(r);
	}

	public MolPayStoreManager GetMolPayStore() { return m_molPay; }
}

public class MolPayResult
{
	public bool IsSuccess;
	public int VirtualCurrencyAmount;
}

public class MolPayStoreManager
{
	bool m_nextSucceeds;

	public void SetNextPaymentSucceeds() { m_nextSucceeds = true; }

	public void BuyMolPinPay(int _amount, string _currency, Action<MolPayResult> _complete)
	{
		MolPayResult r = new MolPayResult { IsSuccess = m_nextSucceeds, VirtualCurrencyAmount = m_nextSucceeds ? _amount : 0 };
		m_nextSucceeds = false;
		_complete(r);
	}
}
