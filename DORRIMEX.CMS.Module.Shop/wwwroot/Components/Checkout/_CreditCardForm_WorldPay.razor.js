// Module of Checkout/_CreditCardForm_WorldPay. setupCheckoutForm() loads the card provider's
// checkout script from the integration url and sets its hosted fields (card number, expiry,
// security code) into the form; submitting the form asks the provider for a session, which the
// component turns into a payment request. initDDC() and openChallenge() post the 3-D Secure forms
// the component renders into their iframes and report what the provider's pages post back.

let _checkout = null;
let _form = null;
let _onSubmit = null;
let _ddcListener = null;
let _challengeListener = null;

function loadScript(url) {
    return new Promise((resolve, reject) => {
        if (window.Worldpay) {
            resolve();
            return;
        }
        const script = document.createElement("script");
        script.src = url;
        script.onload = resolve;
        script.onerror = () => reject(new Error("The card form could not be loaded"));
        document.head.appendChild(script);
    });
}

// A listener for the one message the iframe's page posts back (a JSON string), from the given
// origin when there is one.
function listenOnce(frameId, origin, onMessage) {
    const listener = event => {
        const frame = document.getElementById(frameId);
        if (!frame || event.source !== frame.contentWindow || (origin && event.origin !== origin)) {
            return;
        }
        window.removeEventListener("message", listener);
        onMessage(typeof event.data === "string" ? JSON.parse(event.data) : event.data);
    };
    window.addEventListener("message", listener);
    return listener;
}

export async function setupCheckoutForm(component, key, url) {
    await loadScript(url);
    _form = document.getElementById("worldpay-card-form");
    _checkout = await new Promise((resolve, reject) => window.Worldpay.checkout.init({
        id: key,
        form: "#worldpay-card-form",
        fields: {
            pan: { selector: "#ccNumber", placeholder: "4444 3333 2222 1111" },
            expiry: { selector: "#ccExpiryDate", placeholder: "MM/YY" },
            cvv: { selector: "#ccCSV", placeholder: "123" }
        },
        enablePanFormatting: true
    }, (error, checkout) => error ? reject(new Error(error)) : resolve(checkout)));

    _onSubmit = event => {
        event.preventDefault();
        component.invokeMethodAsync("OnGeneratingSessionToken");
        _checkout.generateSessionState((error, session) => {
            if (error) {
                component.invokeMethodAsync("OnError", String(error));
            } else {
                component.invokeMethodAsync("OnTokenCreated", session);
            }
        });
    };
    _form.addEventListener("submit", _onSubmit);
}

// Device data collection: the form posts Bin and JWT into the hidden iframe, whose page posts
// {MessageType, SessionId, Status} back.
export function initDDC(component) {
    _ddcListener = listenOnce("worldpay-ddi-iframe", null, data => component.invokeMethodAsync("OnReceiveDDC", JSON.stringify({
        MessageType: data.MessageType,
        SessionId: data.SessionId,
        Status: data.Status,
        UserAgent: navigator.userAgent,
        AcceptHeader: "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8",
        BaseUrl: location.origin
    })));
    document.getElementById("worldpay-ddi-form").submit();
}

export function destroyDDC() {
    window.removeEventListener("message", _ddcListener);
}

// The challenge: the form posts JWT and MD into the modal's iframe; its last page, on the CMS
// server (hostUrl), posts {TransactionId, MD} back.
export function openChallenge(component, hostUrl) {
    _challengeListener = listenOnce("worldpay-challenge-iframe", new URL(hostUrl).origin,
        data => component.invokeMethodAsync("OnChallengeReceived", data.TransactionId, data.MD));
    document.getElementById("worldpay-challenge").submit();
}

export function destoryChallenge() {
    window.removeEventListener("message", _challengeListener);
}

export function remove() {
    destroyDDC();
    destoryChallenge();
    if (_form && _onSubmit) {
        _form.removeEventListener("submit", _onSubmit);
    }
    if (_checkout && _checkout.remove) {
        _checkout.remove();
    }
    _checkout = null;
}
