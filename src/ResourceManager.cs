using System.Collections.Generic;
using Requests;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using UnityEngine;

public class ResourceManager : ManagerBase<ResourceManager>
{
    public const string FABLE = "FABLE";
    public const string GREEK = "GREEK";
    public const string SALT = "SALT";

    private ResourceDO m_resources;

    ResourceManager()
    {
        Context.Instance().RegisterManagerReset(loadFromCtx);

        loadFromCtx();
    }

#region Purchases
    
    public void PurchaseSalt(GooglePurchase i_transaction)
    {
        if (i_transaction != null)
        {
            PurchaseSaltReq req = new PurchaseSaltReq();
            req.androidTransaction = i_transaction;
            Server.Instance().Request(req, OnPurchaseSaltResponse, OnException);

#if UNITY_EDITOR
#else
            Analytics.sendEvent("purchase.start", null);
#endif
        }
    }

    public bool HasResource(string i_type, long i_amount)
    {
        if (i_type.Equals(SALT))
        {
            return hasSalt(i_amount);
        }
        else if (i_type.Equals(FABLE))
        {
            return hasFableShard(i_amount);
        }
        else if (i_type.Equals(GREEK))
        {
            return hasGreekShard(i_amount);
        }
        return false;
    }

    public void ChangeResource(string i_type, long i_amount)
    {
        m_resources.m_resourceMap[i_type] += i_amount; 
        updateCtx();
    }

    public void UpdateResources(ResourceDO i_resources)
    {
        m_resources = i_resources;
        updateCtx();
    }

    public long GetResource(string i_type)
    {
        return m_resources.m_resourceMap[i_type];
    }

    public Dictionary<string, long> GetCloneResourceMap()
    {
        Dictionary<string, long> ret = new Dictionary<string, long>();
        foreach (KeyValuePair<string, long> entry in m_resources.m_resourceMap)
        {
            ret.Add(entry.Key, entry.Value);
        }
        return ret;
    }

    public CurrencyData GetCurrency(string i_type)
    {
        return new CurrencyData(i_type, GetResource(i_type));
    }

    public void AddMoney(long i_amount)
    {
        ChangeResource(SALT, i_amount);
    }
#endregion

    #region Server Interaction

    public void OnPurchaseSaltResponse(BaseResponse i_response)
    {
        PurchaseSaltRes res = (PurchaseSaltRes)i_response;

        if (res.success)
        {
            ShopManager.Instance.ConsumeItem(res.skuId);

            if (res.saltAmount > 0)
            {
                m_resources.m_resourceMap[SALT] += res.saltAmount;
                updateCtx();

                string msg = ManagerBase<LocalizationMan>.Instance().GetValue("purchase_success_salt_msg", "" + res.saltAmount);

                if (res.cardReward != null)
                {
                    msg += ManagerBase<LocalizationMan>.Instance().GetValue("purchase_success_card_reward_msg", "" + res.cardReward.m_level);
                    ManagerBase<DeckManager>.Instance().AddCard(res.cardReward);
                }
                msg += ".";

                PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("purchase_success_title"), null,
                                                     msg, "Yay!");
                RewardsView.Instance.Show(string.Empty, 0, (int)res.saltAmount, res.cardReward);
                
#if UNITY_EDITOR
#else
                Dictionary<string, object> paramMap = new Dictionary<string, object>();
                paramMap.Add("amount", res.saltAmount);
                Analytics.sendEvent("purchase.complete", paramMap);
#endif
            }
        }
    }

    public void OnException(RemoteException i_exception)
    {
        PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("purchase_error_title"), ManagerBase<SyncManager>.Instance().RequestSync, 
                                             ManagerBase<LocalizationMan>.Instance().GetValue("purchase_error_desc"), null);
        Debug.LogError("There was an error processing your request: " + i_exception);
    }
        
    #endregion
    #region Helpers
    
    private bool hasFableShard(long i_amount)
    {
        return m_resources.m_resourceMap[FABLE] >= (i_amount);
    }

    private bool hasGreekShard(long i_amount)
    {
        return m_resources.m_resourceMap[GREEK] >= (i_amount);
    }

    private bool hasSalt(long i_amount)
    {
        return m_resources.m_resourceMap[SALT] >= (i_amount);
    }

    private void loadFromCtx()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        m_resources = user.m_resources;

        if (m_resources == null)
        {
            m_resources = new ResourceDO();
        }

        if (m_resources.m_resourceMap == null)
        {
            m_resources.m_resourceMap = new Dictionary<string, long>();
        }

        if (!m_resources.m_resourceMap.ContainsKey(SALT))
        {
            m_resources.m_resourceMap.Add(SALT, 0);
        }
        if (!m_resources.m_resourceMap.ContainsKey(FABLE))
        {
            m_resources.m_resourceMap.Add(FABLE, 0);
        }
        if (!m_resources.m_resourceMap.ContainsKey(GREEK))
        {
            m_resources.m_resourceMap.Add(GREEK, 0);
        }
    }

    private void updateCtx()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        user.m_resources = m_resources;
        Context.Instance().Set<UserDO>(Context.USERDATA, user);
    }

#endregion
}
