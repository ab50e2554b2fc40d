using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using UnityEngine;
using System.Collections.Generic;
using Requests;

public class SingleplayerManager : ManagerBase<SingleplayerManager>
{
    private static readonly int SINGLEPLAYER_REWARD_SHARD_COEF = 1;
    private static readonly int SINGLEPLAYER_REWARD_SALT_COEF = 3;
    private static readonly int SINGLEPLAYER_REWARD_XP_COEF = 2;

    public void WonSingleplayer()
    {
        CardDO reward = ManagerBase<CraftManager>.Instance().CraftRandomWinReward();
        WonSingleplayerReq req = new WonSingleplayerReq();
        req.cardReward = reward;
        int activeLevel = Mathf.Max(ManagerBase<DeckManager>.Instance().GetActiveLevel() / 3, 1);
        req.saltAmount = activeLevel * SINGLEPLAYER_REWARD_SALT_COEF;
        req.shardAmount = activeLevel * SINGLEPLAYER_REWARD_SHARD_COEF;
        req.shardRewardType = ManagerBase<CraftManager>.Instance().GetRandomAvailableCardType();
        req.winTimestamp = Telsalia.Gram.Tower.Framework.Tools.Time.CurrentTimeInMillis();

        Server.Instance().Request(req, OnWonSingleplayerResponse, OnException);
        
#if UNITY_EDITOR
#else
        Dictionary<string, object> paramMap = new Dictionary<string, object>();
        paramMap.Add("activeLevel", activeLevel);
        Analytics.sendEvent("singleplayer.win", paramMap);
#endif
    }

    public void LostSingleplayer()
    {
        int activeLevel = Mathf.Max(ManagerBase<DeckManager>.Instance().GetActiveLevel() / 3, 1);
        
#if UNITY_EDITOR
#else
        Dictionary<string, object> paramMap = new Dictionary<string, object>();
        paramMap.Add("activeLevel", activeLevel);
        Analytics.sendEvent("singleplayer.lose", paramMap);
#endif
    }

    public void OnWonSingleplayerResponse(BaseResponse i_response)
    {
        WonSingleplayerRes res = (WonSingleplayerRes)i_response;
        if (res.success)
        {
            int activeLevel = Mathf.Max(ManagerBase<DeckManager>.Instance().GetActiveLevel() / 3, 1);
            
            ManagerBase<UserManager>.Instance().AddXp(activeLevel * SINGLEPLAYER_REWARD_XP_COEF);
            if (res.cardReward != null)
            {
                ManagerBase<DeckManager>.Instance().AddCard(res.cardReward);
            }
            ManagerBase<ResourceManager>.Instance().ChangeResource(ResourceManager.SALT, res.saltAmount);
            ManagerBase<ResourceManager>.Instance().ChangeResource(res.shardRewardType, res.shardAmount);
            RewardsView.Instance.Show(res.shardRewardType, (int)res.shardAmount, (int)res.saltAmount, res.cardReward);
        }
    }

    public void GotoBattle()
    {
		Battle.type = Battle.TYPE.SOLO;
        
#if UNITY_EDITOR
#else
        Analytics.sendEvent("singleplayer.start", null);
#endif

        ManagerBase<LoadSceneManager>.Instance().loadScene(LoadSceneManager.BATTLE);
    }

    private void OnException(RemoteException i_exception)
    {
        PopupPanel.Instance.showWarningPanel(ManagerBase<LocalizationMan>.Instance().GetValue("single_battle_error"), ManagerBase<SyncManager>.Instance().RequestSync, 
                                             ManagerBase<LocalizationMan>.Instance().GetValue("single_battle_desc"), null);
        Debug.LogError("There was an error processing your request: " + i_exception);
    }
}
