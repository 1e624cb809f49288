/*
 * Declares the contract AdsManager uses to drive ad platforms: a name, readiness, show and load,
 * most with zone-id overloads. Also declares AdsTemplate, which pairs a name with a readiness
 * check and a show action.
 */
using System;
using UnityEngine;

public class AdsTemplate {
    public string name;
    public Func<bool> isReadyFunc;
    public Action showAction;

    public AdsTemplate(string name, Func<bool> isReadyFunc, Action showAction) {
        this.name = name;
        this.isReadyFunc = isReadyFunc;
        this.showAction = showAction;
    }
}

public interface IAdsPlatform {
    string Name { get; }
    bool IsReady();
    bool IsReady(string zoneId, EAdsType type);
    void Show();
    void Show(string zoneId);
    void Load(string zoneId);
}
