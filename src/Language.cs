/*
 * Localized texts read from a language JSON file: JsonUtility fills the plain fields, and the
 * lists of screen texts, food group names and verdict names are rebuilt item by item from a
 * JSONObject parse. Lookups search these lists by id and fall back to an empty ScreenTexts or the
 * enum name when nothing matches. Static helpers put values into # placeholders and format floats,
 * and GetInfoScreenText assembles the rich-text info panel. A certificate handler accepts a server
 * certificate only when it chains and matches the host.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography.X509Certificates;
using Defective.JSON;

[Serializable]
public class ScreenTexts {
    /// <summary>
    /// Empty-string defaults give blanks instead of nulls when the JSON lacks a field.
    /// </summary>
    public string id = "";
    public string prettyName = "";
    public string speechBubbleOnStart = "";
    public string speechBubbleOnFinish = "";
    public string journalChapterName = "";
    public string journalChapterText = "";
}

[Serializable]
public class FoodGroupName {
    public string id = "";
    public string name = "";
}

[Serializable]
public class MasterChefVerdictName {
    public string id = "";
    public string name = "";
}

[Serializable]
public class Language {
    public List<FoodGroupName> foodGroupNameList;
    public List<MasterChefVerdictName> mcPlateVerdictList;

    public List<ScreenTexts> screenTexts;

    public string[] finalResultExclamations;
    public string finalResultAccuracyFmt;
    public string resultInfoTryUnlockTc, resultInfoTcUnlocked, resultInfoNeed5ToBeatRecord, resultInfoSecondsFromRecordFmt, resultInfoRecordBeatenBySecondsFmt;

    public string btnStart, btnNext, btnOk, btnCancel, btnYes, btnNo;
    public string taskSuccess, taskFail;

    public string[] masterChefPlateCaptions;
    public string masterChefAllMealsOfDay;
    public string[] activityDayCaptions;
    public string[] activitySlotCaptions;

    public string activatePercentOfDailyNeedFmt;
    public string activityDurationFmt;

    public string uploadConfirm;
    public string uploadBusy;
    public string uploadFromGameMenuOnly;
    public string uploadError;

    public string infoPanelPlayerIdFmt;
    public string infoPanelAboutHeader;
    public string infoPanelCreditList;
    public string infoPanelInfoText;

    public string trashBinText;
    public string[] playXMoreTimesToUnlock;

    public List<ScreenTexts> GetAllScreenTexts() {
        // The lookup's result is discarded; only the list is returned.
        GetScreenTexts(typeof(NameTheFood));
        return screenTexts;
    }

    public ScreenTexts GetScreenTexts(string screenId) {
        foreach (var info in screenTexts) {
            if (info.id == screenId)
                return info;
        }

        // An unknown id yields a new empty instance that is not added to the list.
        return new ScreenTexts();
    }

    static List<T> CreateList<T>(JSONObject jo, string field) {
        var list = new List<T>();

        // Each element is turned back into JSON text and parsed on its own as T.
        foreach (var item in jo.GetField(field).list) {
            list.Add(JsonUtility.FromJson<T>(item.ToString()));
        }

        return list;
    }

    public static Language FromJson(string json) {
        // The three lists JsonUtility produced are then replaced by ones built from the JSONObject
        // parse.
        var lang = JsonUtility.FromJson<Language>(json);

        JSONObject jo = new JSONObject(json);
        lang.screenTexts = CreateList<ScreenTexts>(jo, "screenTexts");
        lang.mcPlateVerdictList = CreateList<MasterChefVerdictName>(jo, "mcPlateVerdictList");
        lang.foodGroupNameList = CreateList<FoodGroupName>(jo, "foodGroupNameList");

        return lang;
    }

    public void Init() {
        // init internal cache
        GetAllScreenTexts();
        GetFoodGroupName(FoodGroup.Calcium);
        GetMCPlateVerdict(MCResultItem.Verdict.High);
    }

    public ScreenTexts GetScreenTexts(Type screenType) {
        return GetScreenTexts(screenType.Name);
    }

    public string GetFoodGroupName(FoodGroup fg) {
        foreach (FoodGroupName fgn in foodGroupNameList) {
            // Ids in the JSON must spell the enum member names exactly; otherwise the enum name
            // itself is shown.
            if (fgn.id == fg.ToString())
                return fgn.name;
        }

        return fg.ToString();
    }

    public string GetMCPlateVerdict(MCResultItem.Verdict verdict) {
        foreach (MasterChefVerdictName vn in mcPlateVerdictList) {
            if (vn.id == verdict.ToString()) {
                return vn.name;
            }
        }

        return verdict.ToString();
    }

    public static string Format(string fmtStr, object arg) {
        // Every # is replaced, e.g. "# seconds" with 12 gives "12 seconds"; a string without #
        // logs an error and returns FMT ERROR.
        if (!fmtStr.Contains("#")) {
            Debug.LogError("Missing # in " + fmtStr);
            return "FMT ERROR";
        }

        return fmtStr.Replace("#", arg.ToString());
    }

    public static string FormatFloat(float val, bool oneDecimalIfBelow100 = true) {
        int cnt = 0;
        // The precision passed on is 1 for values below 100 when the flag is set, else 0; the
        // Replace turns a comma decimal separator from the current culture into a dot.
        if (oneDecimalIfBelow100 && val < 100)
            cnt = 1;

        return Utils.RoundToPresicion(val, cnt).ToString().Replace(",", ".");
    }

    public string GetInfoScreenText() {
        string txt = "<align=center><size=150%>" + Format(infoPanelPlayerIdFmt, GameState.GetPlayerId());
        txt += "\n\n" + infoPanelAboutHeader + "</size>\n";
        txt += infoPanelInfoText + "\n\n";

        // A line of the form role: names becomes the role in bold and then one name per line, with
        // commas and & both splitting names, e.g. "Art: A, B & C" gives Art, then A, B and C.
        // Lines without exactly one colon are copied as they are.
        foreach (string line in infoPanelCreditList.Split("\n")) {
            var segs = line.Split(":");

            if (segs.Length == 2) {
                var role = segs[0].Trim();
                var strPersons = segs[1].Trim();
                strPersons = strPersons.Replace(",", "&");
                txt += "<b>" + role + "</b>\n";

                foreach (var person in strPersons.Split("&")) {
                    txt += person.Trim() + "\n";
                }
            }
            else {
                txt += line + "\n";
            }
            txt += "\n";
        }
        // The build version and graphic alternative are added outside the localized texts.
        txt += "\nApp version: " + BuildUtils.instance.buildVersion + ", " + GameControl.instance.graphicAlternative.ToString();

        return txt + "</align>";
    }
}

public class CertificateResque : UnityEngine.Networking.CertificateHandler {
    public string host;

    protected override bool ValidateCertificate(byte[] certificateData) {
        try {
            var cert = new X509Certificate2(certificateData);
            using (var chain = new X509Chain()) {
                // The certificate is accepted only if a chain can be built for it with the
                // platform's default policy and it is issued for the server's host.
                return chain.Build(cert) && cert.MatchesHostname(host);
            }
        }
        catch (Exception) {
            // Any exception while parsing the certificate or building the chain rejects it.
            return false;
        }
    }
}
