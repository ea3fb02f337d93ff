/*
 * Shows each player's class and runs the Qu class rules on top of the class ledger. Class names
 * appear as an overhead prefix, in a class list panel, in a class intro panel for the local player
 * and in toasts, drawn either by the native overlay (PushNativeOverlay) or by IMGUI (OnGUI). The
 * host broadcasts actor/class snapshots and class texts through ClassDisplayNet, and clients store
 * them in the remote dictionaries in OnEvent. Those dictionaries feed the class list cache and the
 * version-keyed intro cache. The Qu handlers apply hunger, curse and spore statuses and grant
 * EarlyWorms, and they act only during a run or while Qu is enabled.
 */
namespace RollOfTheScout;

using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using ExitGames.Client.Photon;

// When the native overlay is ready it draws the class list, class intro and toasts; IMGUI draws them otherwise.
public sealed partial class HostClassManager : MonoBehaviour, IOnEventCallback {
    /// <summary>
    /// Walks from the name slot at index to its Character through ui.playerNameText and
    /// characterInteractable, returning silently when the NamePrefix setting is off, the index is
    /// out of range or any link is null. It then hands the slot, the character and
    /// OverheadClassNameOf (as a lookup delegate) to OverheadNamePrefix.Apply.
    /// </summary>
    public void OnOverheadNameTick(UIPlayerNames ui, int index) {
        if (!ModConfig.General.NamePrefix.Value) {
            return;
        }
        if (ui == null) {
            return;
        }
        PlayerName[] names = ui.playerNameText;
        if (names == null || index < 0 || index >= names.Length) {
            return;
        }
        PlayerName pn = names[index];
        if (pn == null) {
            return;
        }
        CharacterInteractible interact = pn.characterInteractable;
        Character character = (interact != null) ? interact.character : null;
        if (character == null) {
            return;
        }
        OverheadNamePrefix.Apply(pn, character, OverheadClassNameOf);
    }

    // Class name for the overhead prefix; empty when this character has no known class.
    private string OverheadClassNameOf(Character character) {
        // A code of 0 is treated as "no class known", so the prefix lookup yields an empty string
        // instead of the name of enum value 0.
        int code = GetLocalClassCode(character);
        return code != 0 ? RemoteClassNameOf(code) : string.Empty;
    }

    // IMGUI is skipped while the native overlay is ready.
    private void OnGUI() {
        // When the native overlay is ready, PushNativeOverlay shows the same content, so drawing
        // here as well would show every panel twice.
        if (PeakNativeUi.NativeOverlay.Ready) {
            return;
        }
        // Reset on every OnGUI call so DrawToasts stacks under the intro panel only if
        // DrawClassIntro actually drew one during this call; otherwise toasts start at y = 12.
        _imguiIntroBottom = 0f;
        DrawClassList();
        DrawToasts();
    }

    // Mirrors the IMGUI class list / class intro / toasts into the native overlay, reusing the same
    // source lists and caches as the IMGUI path.
    private void PushNativeOverlay() {
        // If the overlay cannot be set up, nothing is pushed at all, including the hide calls.
        if (!PeakNativeUi.NativeOverlay.Ensure()) {
            return;
        }
        // Toasts are pushed before the panel checks, so they keep showing even when the class list
        // is hidden; _toastVersion is bumped whenever a toast is added.
        PeakNativeUi.NativeOverlay.SetToast(_toasts, _toastVersion);

        // The host needs at least one ledger entry and a client needs a received snapshot; this is
        // the same rule DrawClassList applies for IMGUI.
        bool showPanel = ClassListVisible() && ModConfig.General.Enabled.Value
            && (Photon.Pun.PhotonNetwork.IsMasterClient ? _ledger.Count > 0 : _hasRemoteSnapshot);
        // As in IMGUI, the intro shows only with the class list.
        if (!showPanel) {
            PeakNativeUi.NativeOverlay.SetPanelHidden();
            PeakNativeUi.NativeOverlay.SetClassIntroHidden();
            return;
        }
        List<string> lines = BuildClassListLines();
        if (lines.Count == 0) {
            PeakNativeUi.NativeOverlay.SetPanelHidden();
            PeakNativeUi.NativeOverlay.SetClassIntroHidden();
            return;
        }
        string title = ClassListTitle();
        // BuildClassListLines on the line above has just refreshed _classListSignature, so this
        // order matters. Folding in the title hash means a change of toggle key alone also yields
        // a new signature, even with the same roster.
        int signature = _classListSignature * 31 + title.GetHashCode();
        PeakNativeUi.NativeOverlay.SetPanel(title, lines, true, signature);

        string introTitle;
        List<string> introLines;
        // LocalClassCode returns 0 without a local character, and TryBuildClassIntro rejects codes
        // of 0 or less, which hides the intro.
        if (TryBuildClassIntro(LocalClassCode(), out introTitle, out introLines)) {
            PeakNativeUi.NativeOverlay.SetClassIntro(introTitle, introLines, true, _classIntroVersion);
        } else {
            PeakNativeUi.NativeOverlay.SetClassIntroHidden();
        }
    }

    // Drops the cached class-intro display so the next TryBuildClassIntro rebuilds from fresh title/keywords/intro.
    // Called whenever one of the three text dictionaries changes (names, keywords, or intro arrive).
    private void InvalidateClassIntroCache() {
        // Bumping the version alone would already force a miss in TryBuildClassIntro; resetting
        // the code to -1 and dropping the lines also makes the cache empty.
        _classIntroVersion++;
        _classIntroCacheCode = -1;
        _classIntroCacheLines = null;
    }

    /// <summary>
    /// Class code of Character.localCharacter, or 0 when there is no local character yet.
    /// </summary>
    private int LocalClassCode() {
        Character local = Character.localCharacter;
        if (local == null) {
            return 0;
        }
        return GetLocalClassCode(local);
    }

    // Title and keyword/intro lines for a class code; local text first, the host's broadcast as fallback.
    // The result is cached per code until InvalidateClassIntroCache bumps the version.
    private bool TryBuildClassIntro(int code, out string title, out List<string> lines) {
        title = null;
        lines = null;
        if (code <= 0) {
            return false;
        }
        // A cache hit needs the same code, the current version and stored lines. The cached list
        // instance itself is returned, so callers share it with the cache.
        if (code == _classIntroCacheCode && _classIntroCacheVersion == _classIntroVersion && _classIntroCacheLines != null) {
            title = _classIntroCacheTitle;
            lines = _classIntroCacheLines;
            return true;
        }

        // The texts from ClassIntroText win; the host's broadcast keywords and intro are used only
        // for the parts that come back null or empty here.
        string keywords = ClassIntroText.KeywordsLine(code);
        string intro = ClassIntroText.IntroLine(code);
        if (string.IsNullOrEmpty(keywords) && _remoteClassKeywords.TryGetValue(code, out string remoteKeywords)) {
            keywords = remoteKeywords;
        }
        if (string.IsNullOrEmpty(intro) && _remoteClassIntro.TryGetValue(code, out string remoteIntro)) {
            intro = remoteIntro;
        }
        // Nothing is cached on this path, so a later call retries once either text arrives.
        if (string.IsNullOrEmpty(keywords) && string.IsNullOrEmpty(intro)) {
            return false;
        }

        List<string> built = new List<string>(2);
        if (!string.IsNullOrEmpty(keywords)) {
            built.Add(keywords);
        }
        if (!string.IsNullOrEmpty(intro)) {
            built.Add(intro);
        }
        _classIntroCacheCode = code;
        _classIntroCacheVersion = _classIntroVersion;
        // The title is built from the class name as RemoteClassNameOf resolves it, so a broadcast
        // name overrides the bilingual enum description.
        _classIntroCacheTitle = ClassIntroText.TitlePrefix + RemoteClassNameOf(code);
        _classIntroCacheLines = built;
        title = _classIntroCacheTitle;
        lines = built;
        return true;
    }

    // Panel title with the current toggle key; rebuilt only when the key setting changes.
    private string ClassListTitle() {
        string key = ModConfig.General.ClassListKey.Value;
        // string.Equals tolerates a null cached key, so the first call always falls through and
        // builds the title.
        if (_classListTitleCache != null && string.Equals(_classListTitleCacheKey, key)) {
            return _classListTitleCache;
        }
        _classListTitleCacheKey = key;
        _classListTitleCache = "[职业分配 / Class List] " + key;
        return _classListTitleCache;
    }

    private string RemoteClassNameOf(int code) {
        // Uses the host-broadcast name when one is stored and non-empty, otherwise the bilingual
        // description of the ClassType value; an unknown code is still cast and described.
        return _remoteClassNames.TryGetValue(code, out var name) && !string.IsNullOrEmpty(name)
            ? name
            : ClassLedger.DescribeBilingual((ClassType)code);
    }

    // Class display name known for an actor; empty when none is known yet.
    public string GetLocalClassNameByActor(int actor) {
        // Returns empty for code 0, matching OverheadClassNameOf.
        int code = GetLocalClassCodeByActor(actor);
        return code != 0 ? RemoteClassNameOf(code) : string.Empty;
    }

    // "name：class" lines for the class list panel; rebuilt only when ComputeClassListSignature changes.
    private List<string> BuildClassListLines() {
        // The signature is recomputed on every call, but the lines are rebuilt only when it
        // differs from the stored one or no lines are cached yet.
        int signature = ComputeClassListSignature();
        if (signature == _classListSignature && _classListLinesCache != null) {
            return _classListLinesCache;
        }

        List<string> lines = new List<string>();
        // The host lists its own ledger for each active character. A client lists the received
        // snapshot in the order the host sent it.
        if (PhotonNetwork.IsMasterClient) {
            List<Character> characters = HostApi.GetActiveCharacters();
            for (int i = 0; i < characters.Count; i++) {
                Character character = characters[i];
                lines.Add(Nick(character) + "：" + ClassLedger.DescribeBilingual(_ledger.GetClass(character)));
            }
        } else {
            Room room = PhotonNetwork.CurrentRoom;
            for (int i = 0; i < _remoteClasses.Count; i++) {
                KeyValuePair<int, int> pair = _remoteClasses[i];
                Player player = room != null ? room.GetPlayer(pair.Key, false) : null;
                // Falls back to "#" plus the actor number (for example "#3") when the room or
                // player is gone or the nickname is empty.
                string playerName = player != null && !string.IsNullOrEmpty(player.NickName) ? player.NickName : $"#{pair.Key}";
                lines.Add(playerName + "：" + RemoteClassNameOf(pair.Value));
            }
        }
        _classListSignature = signature;
        _classListLinesCache = lines;
        return lines;
    }

    // Hash over the roster (view/actor, class and name) the class list lines depend on.
    private int ComputeClassListSignature() {
        // Different seeds for host and client make the signature change when this client's master
        // role flips, even if both rosters are empty (19 versus 23).
        int hash = PhotonNetwork.IsMasterClient ? 19 : 23;
        if (PhotonNetwork.IsMasterClient) {
            List<Character> characters = Character.AllCharacters;
            if (characters != null) {
                for (int i = 0; i < characters.Count; i++) {
                    Character character = characters[i];
                    // Characters that are null, in the airport, or whose view has no owner leave
                    // no trace in the hash.
                    if (character == null || character.inAirport || character.photonView == null || character.photonView.Owner == null) {
                        continue;
                    }
                    // The integer math wraps silently in C#'s default unchecked context. For
                    // example, seed 19 and ViewID 1001 give 19 * 31 + 1001 = 1590 before the class
                    // code is mixed in.
                    hash = hash * 31 + character.photonView.ViewID;
                    hash = hash * 31 + (int)_ledger.GetClass(character);
                    string characterName = character.characterName;
                    if (!string.IsNullOrEmpty(characterName)) {
                        // String hash codes are only compared within this process, so their
                        // per-run randomness does not matter here.
                        hash = hash * 31 + characterName.GetHashCode();
                    }
                }
            }
        } else {
            Room room = PhotonNetwork.CurrentRoom;
            for (int i = 0; i < _remoteClasses.Count; i++) {
                KeyValuePair<int, int> pair = _remoteClasses[i];
                hash = hash * 31 + pair.Key;
                hash = hash * 31 + pair.Value;
                Player player = room != null ? room.GetPlayer(pair.Key, false) : null;
                if (player != null && !string.IsNullOrEmpty(player.NickName)) {
                    hash = hash * 31 + player.NickName.GetHashCode();
                }
            }
        }
        return hash;
    }

    // Host: broadcasts the actor/class snapshot and class names. Keywords and intro texts follow when the
    // roster or the set of classes changed, otherwise at most every 10 seconds.
    private void PublishClassSnapshot() {
        // An empty ledger means no classes are assigned yet, so nothing is broadcast.
        if (_ledger.Count == 0) {
            return;
        }
        List<Character> characters = HostApi.GetActiveCharacters();
        if (characters.Count == 0) {
            return;
        }

        // Pairs of owner actor number and class code, in the order of the active characters.
        List<KeyValuePair<int, int>> snapshot = new List<KeyValuePair<int, int>>(characters.Count);
        List<KeyValuePair<int, string>> classNames = new List<KeyValuePair<int, string>>();
        HashSet<int> seenCodes = new HashSet<int>();
        foreach (Character character in characters) {
            Player owner = character.photonView != null ? character.photonView.Owner : null;
            if (owner == null) {
                continue;
            }
            int code = (int)_ledger.GetClass(character);
            snapshot.Add(new KeyValuePair<int, int>(owner.ActorNumber, code));
            // HashSet.Add returns false for a repeated code, so each class name is sent once even
            // when several players share a class.
            if (seenCodes.Add(code)) {
                classNames.Add(new KeyValuePair<int, string>(code, ClassLedger.DescribeBilingual((ClassType)code)));
            }
        }
        // Reached when every active character lacked a view or an owner.
        if (snapshot.Count == 0) {
            return;
        }
        // The snapshot and names go out on every call; only the keyword and intro texts below are
        // throttled.
        ClassDisplayNet.BroadcastClassSnapshot(snapshot);
        ClassDisplayNet.BroadcastClassNames(classNames);

        // classHash depends only on the codes in first-seen order; actorHash depends on every
        // actor/class pair.
        int classHash = 17;
        int actorHash = 17;
        for (int i = 0; i < classNames.Count; i++) {
            classHash = classHash * 31 + classNames[i].Key;
        }
        for (int i = 0; i < snapshot.Count; i++) {
            actorHash = actorHash * 31 + snapshot[i].Key;
            actorHash = actorHash * 31 + snapshot[i].Value;
        }
        // The stored actor hash is updated before the throttle check, so a roster change triggers
        // only one text resend.
        bool actorsChanged = actorHash != _lastSnapshotActorHash;
        _lastSnapshotActorHash = actorHash;
        // Skips only when the roster is unchanged, the class set is unchanged and the 10 s window
        // is still open. For example, after a send at t = 0, a call at t = 5 with the same roster
        // returns here, while a call at t = 10.2 resends.
        if (!actorsChanged && classHash == _lastClassTextHash && Time.time < _nextClassTextTime) {
            return;
        }
        _lastClassTextHash = classHash;
        _nextClassTextTime = Time.time + 10f;

        List<KeyValuePair<int, string>> keywords = new List<KeyValuePair<int, string>>(classNames.Count);
        List<KeyValuePair<int, string>> intros = new List<KeyValuePair<int, string>>(classNames.Count);
        // Only non-empty texts are included, so a class without keywords or an intro is left out
        // of that list.
        for (int i = 0; i < classNames.Count; i++) {
            int code = classNames[i].Key;
            string keywordText = ClassIntroText.Keywords(code);
            string introText = ClassIntroText.Intro(code);
            if (!string.IsNullOrEmpty(keywordText)) {
                keywords.Add(new KeyValuePair<int, string>(code, keywordText));
            }
            if (!string.IsNullOrEmpty(introText)) {
                intros.Add(new KeyValuePair<int, string>(code, introText));
            }
        }
        ClassDisplayNet.BroadcastClassKeywords(keywords);
        ClassDisplayNet.BroadcastClassIntro(intros);
    }

    private void DrawClassList() {
        if (!ClassListVisible()) {
            return;
        }
        if (!ModConfig.General.Enabled.Value) {
            return;
        }
        // Host's own ledger or still-synced remote snapshot both qualify for the class list.
        if (Photon.Pun.PhotonNetwork.IsMasterClient ? _ledger.Count == 0 : !_hasRemoteSnapshot) {
            return;
        }
        List<string> classLines = BuildClassListLines();
        if (classLines.Count == 0) {
            return;
        }
        // BuildClassListLines returns the cached _classListLinesCache while the signature is unchanged.
        List<string> lines = new List<string>(classLines.Count + 1);
        lines.Add(ClassListTitle());
        lines.AddRange(classLines);

        // Styles are created on the first draw, since GUI.skin is only usable inside OnGUI, and
        // are not resized later. Font size is screen height / 48 with a floor of 16, for example
        // 1440 / 48 = 30.
        if (_classListStyle == null) {
            int fontSize = Mathf.Max(16, Mathf.RoundToInt(Screen.height / 48f));
            _classListTitleStyle = new GUIStyle(GUI.skin.label) { fontSize = fontSize, fontStyle = FontStyle.Normal, alignment = TextAnchor.MiddleLeft };
            _classListTitleStyle.normal.textColor = new Color(1f, 0.9f, 0.4f);
            _classListStyle = new GUIStyle(GUI.skin.label) { fontSize = fontSize, alignment = TextAnchor.MiddleLeft };
            _classListStyle.normal.textColor = Color.white;
        }

        // With a font size of 30, each line is 48 px tall, so a title plus three players gives 4 *
        // 48 + 12 = 204 px.
        float panelWidth = Screen.width * 0.32f;
        float lineHeight = _classListStyle.fontSize * 1.6f;
        float panelHeight = lineHeight * lines.Count + 12f;
        // Top-right panel: backdrop first, then title (yellow) + roster text on top.
        Rect panelRect = new Rect(Screen.width - panelWidth - 12f, 12f, panelWidth, panelHeight);

        // GUI.color tints the white texture into a 60% black backdrop, and it must be reset to
        // white before the labels or the text would be tinted too.
        GUI.color = new Color(0f, 0f, 0f, 0.6f);
        GUI.DrawTexture(panelRect, Texture2D.whiteTexture);
        GUI.color = Color.white;
        for (int li = 0; li < lines.Count; li++) {
            GUI.Label(new Rect(panelRect.x + 10f, panelRect.y + 6f + lineHeight * li, panelRect.width - 20f, lineHeight), lines[li], li == 0 ? _classListTitleStyle : _classListStyle);
        }
        // The intro is drawn only from here, so it appears only while the class list is shown.
        DrawClassIntro();
    }

    // Second panel (top left): keyword and intro lines of the local player's class.
    private void DrawClassIntro() {
        string introTitle;
        List<string> introLines;
        if (!TryBuildClassIntro(LocalClassCode(), out introTitle, out introLines)) {
            return;
        }
        if (_classIntroStyle == null) {
            int fontSize = Mathf.Max(16, Mathf.RoundToInt(Screen.height / 48f));
            _classIntroTitleStyle = new GUIStyle(GUI.skin.label) { fontSize = fontSize, fontStyle = FontStyle.Normal, alignment = TextAnchor.MiddleLeft };
            _classIntroTitleStyle.normal.textColor = new Color(1f, 0.9f, 0.4f);
            _classIntroStyle = new GUIStyle(GUI.skin.label) { fontSize = fontSize, alignment = TextAnchor.MiddleLeft, wordWrap = true };
            _classIntroStyle.normal.textColor = Color.white;
        }

        float panelWidth = Screen.width * 0.4f;
        float lineHeight = _classIntroStyle.fontSize * 1.6f;
        GUIContent introContent = new GUIContent(string.Join("\n", introLines));
        // Height is measured at the inner width (10 px margin on each side) so that word wrapping
        // matches the label drawn below.
        float introHeight = _classIntroStyle.CalcHeight(introContent, panelWidth - 20f);
        // Title row plus the word-wrapped body, measured at the panel's inner width.
        Rect panelRect = new Rect(12f, 12f, panelWidth, lineHeight + introHeight + 16f);

        GUI.color = new Color(0f, 0f, 0f, 0.6f);
        GUI.DrawTexture(panelRect, Texture2D.whiteTexture);
        GUI.color = Color.white;
        GUI.Label(new Rect(panelRect.x + 10f, panelRect.y + 6f, panelRect.width - 20f, lineHeight), introTitle, _classIntroTitleStyle);
        GUI.Label(new Rect(panelRect.x + 10f, panelRect.y + 6f + lineHeight, panelRect.width - 20f, introHeight), introContent, _classIntroStyle);
        // Read by DrawToasts later in the same OnGUI call.
        _imguiIntroBottom = panelRect.yMax;
    }

    private void DrawToasts() {
        if (_toasts.Count == 0) {
            return;
        }

        if (_toastStyle == null) {
            _toastStyle = new GUIStyle(GUI.skin.label) { fontSize = Mathf.Max(16, Mathf.RoundToInt(Screen.height / 48f)), fontStyle = FontStyle.Normal, alignment = TextAnchor.MiddleLeft, wordWrap = true };
            _toastStyle.normal.textColor = Color.white;
        }

        float panelWidth = Screen.width * 0.45f;
        float innerWidth = panelWidth - 20f;
        float lineHeight = _toastStyle.fontSize * 1.6f;
        // Measure each toast's wrapped height; a single line stays one lineHeight tall.
        _toastHeights.Clear();
        float totalHeight = 0f;
        for (int i = 0; i < _toasts.Count; i++) {
            _toastMeasure.text = _toasts[i];
            // Adds 2 px to the measured wrapped height but never goes below one lineHeight, so
            // short toasts keep a uniform row height.
            float lh = Mathf.Max(lineHeight, _toastStyle.CalcHeight(_toastMeasure, innerWidth) + 2f);
            _toastHeights.Add(lh);
            totalHeight += lh;
        }
        // Stacks toasts below the class-intro panel (DrawClassIntro sets _imguiIntroBottom).
        float toastTop = _imguiIntroBottom > 0f ? _imguiIntroBottom + 8f : 12f;
        Rect panelRect = new Rect(12f, toastTop, panelWidth, totalHeight + 12f);

        GUI.color = new Color(0f, 0f, 0f, 0.6f);
        GUI.DrawTexture(panelRect, Texture2D.whiteTexture);
        GUI.color = Color.white;
        float y = panelRect.y + 6f;
        for (int i = 0; i < _toasts.Count; i++) {
            float lh = _toastHeights[i];
            GUI.Label(new Rect(panelRect.x + 10f, y, innerWidth, lh), _toasts[i], _toastStyle);
            y += lh;
        }
    }

    // === Broadcast / receive protocol ===
    // On the MasterClient the event is handed to OnMilesClientEvent; clients accept only the MasterClient's broadcasts.
    void IOnEventCallback.OnEvent(EventData photonEvent) {
        // Other event codes belong to other handlers and are ignored.
        if (photonEvent == null || photonEvent.Code != ClassDisplayNet.EventCode) {
            return;
        }

        // The host never applies these display broadcasts to itself; every matching event goes to
        // OnMilesClientEvent instead.
        if (PhotonNetwork.IsMasterClient) {
            OnMilesClientEvent(photonEvent);
            return;
        }

        Player masterClient = PhotonNetwork.MasterClient;
        // Events from anyone other than the current MasterClient are dropped, so a client's view
        // is only changed by the host.
        if (masterClient == null || photonEvent.Sender != masterClient.ActorNumber) {
            return;
        }

        try {
            // The expected payload is [signature string, content type, data string]; shorter
            // arrays or other types are ignored.
            if (!(photonEvent.CustomData is object[] payload) || payload.Length < 3) {
                return;
            }
            string signature = payload[0] as string;
            if (signature == null || signature != "com.zenredor.RollOfTheScout") {
                return;
            }
            // Convert.ToByte throws on values it cannot convert, which the catch below turns into
            // a logged warning.
            byte contentType = System.Convert.ToByte(payload[1]);
            string data = payload[2] as string;
            if (string.IsNullOrEmpty(data)) {
                return;
            }

            // Type 1 replaces the snapshot, types 3 to 5 merge names, keywords and intros by code,
            // type 6 is a toast for one actor, and type 2 is a toast for everyone.
            if (contentType == 1) {
                _remoteClasses.Clear();
                _remoteClassMap.Clear();
                foreach (KeyValuePair<int, int> pair in ClassDisplayNet.ParseSnapshot(data)) {
                    _remoteClasses.Add(pair);
                    _remoteClassMap[pair.Key] = pair.Value;
                }
                // An empty snapshot clears the flag, which hides the class list on this client.
                _hasRemoteSnapshot = _remoteClasses.Count > 0;
            } else if (contentType == 3) {
                foreach (KeyValuePair<int, string> pair in ClassDisplayNet.ParseClassNames(data)) {
                    _remoteClassNames[pair.Key] = pair.Value;
                }
                // New texts must invalidate the intro cache or a stale title or body would keep
                // showing.
                InvalidateClassIntroCache();
            } else if (contentType == 4) {
                foreach (KeyValuePair<int, string> pair in ClassDisplayNet.ParseClassNames(data)) {
                    _remoteClassKeywords[pair.Key] = pair.Value;
                }
                InvalidateClassIntroCache();
            } else if (contentType == 5) {
                foreach (KeyValuePair<int, string> pair in ClassDisplayNet.ParseClassNames(data)) {
                    _remoteClassIntro[pair.Key] = pair.Value;
                }
                InvalidateClassIntroCache();
            } else if (contentType == 6) {
                // Data has the form "actor<TAB>text"; sep > 0 rules out an empty actor part. For
                // example, "7\tHi" shows "Hi" only on the client whose actor number is 7.
                int sep = data.IndexOf('\t');
                if (sep > 0
                    && int.TryParse(data.Substring(0, sep), out int actorId)
                    && PhotonNetwork.LocalPlayer != null
                    && PhotonNetwork.LocalPlayer.ActorNumber == actorId) {
                    PushLocalToast(data.Substring(sep + 1));
                }
            } else if (contentType == 2) {
                // When the list is full, the oldest toast is dropped from both lists so _toasts
                // and _toastExpiries stay aligned by index.
                if (_toasts.Count >= ToastMaxCount) {
                    _toasts.RemoveAt(0);
                    _toastExpiries.RemoveAt(0);
                }
                _toasts.Add(data);
                _toastExpiries.Add(Time.time + ToastDuration);
                _toastVersion++;
            }
        } catch (System.Exception e) {
            // Any parsing or conversion error drops the event with a warning instead of breaking
            // the event callback.
            Plugin.Log.LogWarning("[RollOfTheScout] 处理职业显示广播时异常：" + e.Message);
        }
    }

    // Dead or fully passed out.
    private static bool IsDead(Character character) {
        // A missing character or missing data counts as alive.
        if (character == null || character.data == null) {
            return false;
        }
        return character.data.dead || character.data.fullyPassedOut;
    }

    private static bool IsSkeleton(Character character) {
        return character != null && character.data != null && character.data.isSkeleton;
    }

    /// <summary>
    /// A null list counts zero; null entries are skipped because IsSkeleton is false for them.
    /// </summary>
    private static int CountSkeletonPlayers(List<Character> characters) {
        int count = 0;
        if (characters == null) {
            return 0;
        }
        foreach (Character character in characters) {
            if (IsSkeleton(character)) {
                count++;
            }
        }
        return count;
    }

    // Dead only; passed-out characters do not count.
    private static bool IsTrueDead(Character character) {
        // Unlike IsDead, fullyPassedOut is ignored here.
        if (character == null || character.data == null) {
            return false;
        }
        return character.data.dead;
    }

    // True when the item's prefab name is in the configured decomposer list or starts with "GuidebookPage".
    // itemName is set whenever the item is found in the database.
    public bool IsDecomposerItem(ushort itemID, out string itemName) {
        itemName = null;

        // The configured list is parsed again only when its raw text changes (compared ordinally);
        // otherwise the cached set is reused.
        string raw = ModConfig.Qu.DecomposerItems.Value;
        if (!string.Equals(raw, _quDecomposerRaw, StringComparison.Ordinal)) {
            _quDecomposerRaw = raw;
            _quDecomposerItems.Clear();
            foreach (string n in WeightedPicker.ParseList(raw)) {
                _quDecomposerItems.Add(n);
            }
        }

        // For an unknown item ID, itemName stays null and the result is false.
        if (!ItemDatabase.TryGetItem(itemID, out Item item) || item == null) {
            return false;
        }
        itemName = item.gameObject.name;
        if (_quDecomposerItems.Contains(itemName)) {
            return true;
        }
        // The prefix test is ordinal and case-sensitive, so it matches regardless of the
        // configured list.
        return itemName.StartsWith("GuidebookPage", StringComparison.Ordinal);
    }

    // A Qu character decomposed an item: hunger drops by the configured amount, and every Nth
    // decomposition grants an EarlyWorm. Ignored outside a run.
    public void OnQuDecomposed(Character qu) {
        if (!_inRun || qu == null) {
            return;
        }

        float hunger = ModConfig.Qu.DecomposerHunger.Value;
        // A zero or negative setting leaves hunger untouched; otherwise hunger is lowered by
        // passing the amount as a negative status change.
        if (hunger > 0f) {
            HostApi.ApplyStatus(qu, CharacterAfflictions.STATUSTYPE.Hunger, -hunger);
        }

        // Every Nth decomposition grants one EarlyWorm.
        string id = _ledger.IdOf(qu);
        if (string.IsNullOrEmpty(id)) {
            return;
        }
        // A missing entry leaves count at 0 before the increment.
        _quDecomposedCount.TryGetValue(id, out int count);
        count++;
        _quDecomposedCount[id] = count;
        // Counting continues even while ManyQu is off or the trigger count is 0. With every = 3,
        // decompositions 3, 6 and 9 each grant a worm.
        int every = Mathf.Max(0, ModConfig.Qu.ManyQuTriggerCount.Value);
        if (!ModConfig.Qu.ManyQuEnabled.Value || every <= 0) {
            return;
        }
        if (count % every != 0) {
            return;
        }

        GrantQuWorm(qu, $"好多区（第 {count} 次分解）");
    }

    // Gives an EarlyWorm: into the inventory first, at the character's feet otherwise; warns when both fail.
    private void GrantQuWorm(Character qu, string reason) {
        if (qu == null) {
            return;
        }
        // The discarded out value is not needed here; only the success flag decides whether to
        // fall back to spawning.
        if (HostApi.GiveItemToInventorySlots(qu, "EarlyWorm", out _)) {
            Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(qu)} 获得 1 只早起虫儿。");
            return;
        }
        if (HostApi.SpawnItemAtFeet(qu, "EarlyWorm") != null) {
            Plugin.Log.LogInfo($"[RollOfTheScout] {reason}：{Nick(qu)} 物品栏已满，早起虫儿改在脚下生成。");
            return;
        }
        Plugin.Log.LogWarning($"[RollOfTheScout] {reason}：{Nick(qu)} 的早起虫儿发放失败（物品栏已满且脚下生成失败）。");
    }

    // An EarlyWorm was eaten: a Qu eater gains curse; when a different Qu holder fed it, the eater gains spores.
    public void OnQuItemConsumed(Item item, Character consumer) {
        if (!_inRun || item == null || consumer == null) {
            return;
        }
        // The database entry supplies the prefab name, which identifies an EarlyWorm.
        if (!ItemDatabase.TryGetItem(item.itemID, out Item entry) || entry == null) {
            return;
        }
        if (entry.gameObject.name != "EarlyWorm") {
            return;
        }

        float curse = ModConfig.Qu.ToxinCurse.Value;
        // Curse applies only when the eater's own class is Qu, regardless of who held the worm.
        if (ModConfig.Qu.ToxinEnabled.Value && curse > 0f && _ledger.GetClass(consumer) == ClassType.Qu) {
            HostApi.ApplyStatus(consumer, CharacterAfflictions.STATUSTYPE.Curse, curse);
            Plugin.Log.LogInfo($"[RollOfTheScout] 区毒不食子：{Nick(consumer)} 食用了早起虫儿，诅咒+{curse * 100f:0.#}");
        }

        float spore = ModConfig.Qu.BlockchainFeedSpore.Value;
        if (!ModConfig.Qu.BlockchainEnabled.Value || spore <= 0f) {
            return;
        }
        // The feeder must be a Qu holder other than the eater.
        Character holder = item.trueHolderCharacter;
        // Eating your own worm, or a worm with no recorded holder, never gives spores.
        if (holder == null || holder == consumer) {
            return;
        }
        if (_ledger.GetClass(holder) != ClassType.Qu) {
            return;
        }
        HostApi.ApplyStatus(consumer, CharacterAfflictions.STATUSTYPE.Spores, spore);
        Plugin.Log.LogInfo($"[RollOfTheScout] 区块链：{Nick(holder)} 喂 {Nick(consumer)} 食用早起虫儿，被喂者孢子+{spore * 100f:0.#}");
    }

    // Qu periodic passes: climbing every frame, blockchain and ManyQu each on its own interval.
    private void TickQu(List<Character> characters) {
        if (!ModConfig.Qu.Enabled.Value) {
            return;
        }
        // The climb check runs on every call; the two passes below only accumulate deltaTime until
        // their intervals pass.
        TickQuClimb(characters);
        if (ModConfig.Qu.BlockchainEnabled.Value) {
            _quBlockchainTimer += Time.deltaTime;
            float interval = Mathf.Max(1f, ModConfig.Qu.BlockchainInterval.Value);
            // Intervals are clamped to at least 1 s, and the timer resets to 0 so any overshoot is
            // dropped. For example, with a 5 s interval at 60 fps the pass runs about every 300
            // frames.
            if (_quBlockchainTimer >= interval) {
                _quBlockchainTimer = 0f;
                DoQuBlockchain(characters);
            }
        }
        if (ModConfig.Qu.ManyQuEnabled.Value) {
            _quManyTimer += Time.deltaTime;
            float interval = Mathf.Max(1f, ModConfig.Qu.ManyQuInterval.Value);
            if (_quManyTimer >= interval) {
                _quManyTimer = 0f;
                DoQuMany(characters);
            }
        }
    }

    // Forces a Qu character off the wall after ClimbInterval seconds of continuous climbing; with
    // ClimbIgnoreAids, rope, vine and handle climbing does not count.
    private void TickQuClimb(List<Character> characters) {
        if (!ModConfig.Qu.ClimbEnabled.Value) {
            return;
        }
        float interval = ModConfig.Qu.ClimbInterval.Value;
        // A zero or negative interval turns the climb limit off.
        if (interval <= 0f) {
            return;
        }
        foreach (Character character in characters) {
            if (_ledger.GetClass(character) != ClassType.Qu) {
                continue;
            }
            string id = _ledger.IdOf(character);
            if (string.IsNullOrEmpty(id)) {
                continue;
            }

            // Rope and vine climbing count as climbing; aided also covers holding a climb handle.
            bool climbing = character.data != null && (character.data.isClimbing || character.data.isRopeClimbing || character.data.isVineClimbing);
            bool aided = character.data != null && (character.data.isRopeClimbing || character.data.isVineClimbing || character.data.currentClimbHandle != null);
            bool drain = character.data != null && climbing && !(ModConfig.Qu.ClimbIgnoreAids.Value && aided);

            // The timer is removed whenever a frame is not draining or the character is dead, so
            // only unbroken climbing reaches the interval.
            if (!drain || IsDead(character)) {
                _quClimbDrainTimer.Remove(id);
                continue;
            }

            _quClimbDrainTimer.TryGetValue(id, out float t);
            t += Time.deltaTime;
            if (t < interval) {
                _quClimbDrainTimer[id] = t;
                continue;
            }

            // The timer restarts before the interrupt is tried, so a failed interrupt is retried
            // only after another full interval.
            _quClimbDrainTimer[id] = 0f;
            if (InterruptClimbing(character)) {
                Plugin.Log.LogInfo($"[RollOfTheScout] 区区？！：{Nick(character)} 攀爬中（雨林湿滑），强制脱手。");
            }
        }
    }

    // Blockchain: living Qu shed spores; living non-Qu players near a living Qu are infected above the
    // threshold or gain spores otherwise; Transcendent players are skipped. Any infection rewards every
    // living Qu with an EarlyWorm when enabled.
    private void DoQuBlockchain(List<Character> characters) {
        // A negative radius is clamped to 0.
        float radius = Mathf.Max(0f, ModConfig.Qu.BlockchainRadius.Value);
        float selfClear = ModConfig.Qu.BlockchainSelfSporeClear.Value;
        float allySpore = ModConfig.Qu.BlockchainAllySpore.Value;
        float convertThreshold = ModConfig.Qu.BlockchainConvertThreshold.Value;
        bool convert = ModConfig.Qu.BlockchainConvertEnabled.Value;

        List<Character> converted = null;

        // First pass: each living Qu loses selfClear spores.
        foreach (Character character in characters) {
            if (_ledger.GetClass(character) != ClassType.Qu || IsDead(character)) {
                continue;
            }
            if (selfClear > 0f) {
                HostApi.ApplyStatus(character, CharacterAfflictions.STATUSTYPE.Spores, -selfClear);
            }
        }

        // Second pass: each living non-Qu player near a living Qu is either converted or given
        // spores.
        foreach (Character target in characters) {
            if (target == null || _ledger.GetClass(target) == ClassType.Qu || IsDead(target)) {
                continue;
            }
            if (!HasAliveQuWithin(target, radius)) {
                continue;
            }

            if (IsTranscendent(target)) {
                // HashSet.Add logs the immunity only once for each ledger ID, with the nickname
                // used when there is no ID.
                if (_transcendentBlockchainLogged.Add(_ledger.IdOf(target) ?? Nick(target))) {
                    Plugin.Log.LogInfo($"[RollOfTheScout] 超然物外：{Nick(target)} 免疫区·区块链（不会被选为目标）。");
                }
                continue;
            }

            // Conversion needs the option on, a positive threshold, spores at or above it, and a
            // successful TryQuInfect; if any of these fails, including a failed infection,
            // allySpore is added instead.
            if (convert && convertThreshold > 0f
                && HostApi.GetStatus(target, CharacterAfflictions.STATUSTYPE.Spores) >= convertThreshold
                && TryQuInfect(target)) {
                (converted ??= new List<Character>()).Add(target);
            } else if (allySpore > 0f) {
                HostApi.ApplyStatus(target, CharacterAfflictions.STATUSTYPE.Spores, allySpore);
            }
        }

        // The reward is given only when at least one player was converted during this pass.
        if (converted == null || !ModConfig.Qu.BlockchainRewardWorm.Value) {
            return;
        }
        foreach (Character character in characters) {
            if (_ledger.GetClass(character) == ClassType.Qu && !IsDead(character)) {
                GrantQuWorm(character, "区块链传染奖励");
            }
        }
    }

    // True when a living Qu other than the target is within radius.
    private bool HasAliveQuWithin(Character target, float radius) {
        // Searches around the target's Center using HostApi's radius query; the target itself and
        // dead candidates are skipped.
        foreach (Character candidate in HostApi.GetCharactersInRadius(target.Center, radius)) {
            if (candidate == null || candidate == target || IsDead(candidate)) {
                continue;
            }
            if (_ledger.GetClass(candidate) == ClassType.Qu) {
                return true;
            }
        }
        return false;
    }
}
