// Module of SAF/_eSign: the signature pad, the canvas in #signature-pad, signed with a mouse, pen
// or finger; its Clear button (#btn-clear) wipes it. The pad shows only once the agreement has
// loaded, so init() listens on the document and a canvas is set up when it is first touched.

let _listening = false;
let _canvas = null;
let _drawing = false;
let _signed = false;

function setUp(canvas) {
    if (canvas === _canvas) {
        return;
    }
    const ratio = window.devicePixelRatio || 1;
    canvas.width = canvas.offsetWidth * ratio;
    canvas.height = canvas.offsetHeight * ratio;
    const context = canvas.getContext("2d");
    context.scale(ratio, ratio);
    context.lineWidth = 2;
    context.lineCap = "round";
    context.lineJoin = "round";
    context.strokeStyle = "#000";
    _canvas = canvas;
    _signed = false;
}

function point(event) {
    const box = _canvas.getBoundingClientRect();
    return [event.clientX - box.left, event.clientY - box.top];
}

function clear() {
    if (_canvas) {
        _canvas.getContext("2d").clearRect(0, 0, _canvas.width, _canvas.height);
        _signed = false;
    }
}

export function init() {
    if (_listening) {
        return;
    }
    _listening = true;
    document.addEventListener("pointerdown", event => {
        const canvas = event.target instanceof Element && event.target.closest("#signature-pad canvas");
        if (!canvas) {
            return;
        }
        event.preventDefault();
        setUp(canvas);
        canvas.setPointerCapture(event.pointerId);
        const context = canvas.getContext("2d");
        context.beginPath();
        context.moveTo(...point(event));
        _drawing = true;
    });
    document.addEventListener("pointermove", event => {
        if (!_drawing) {
            return;
        }
        const context = _canvas.getContext("2d");
        context.lineTo(...point(event));
        context.stroke();
        _signed = true;
    });
    document.addEventListener("pointerup", () => _drawing = false);
    document.addEventListener("click", event => {
        if (event.target instanceof Element && event.target.closest("#signature-pad #btn-clear")) {
            clear();
        }
    });
}

// The signature as a PNG data URL, or "" when nothing has been drawn.
export function getSignature() {
    return _canvas && _signed && document.body.contains(_canvas) ? _canvas.toDataURL("image/png") : "";
}

// The agreement is signed already: the pad is gone, and so is what was drawn on it.
export function hasSignature() {
    _canvas = null;
    _drawing = false;
    _signed = false;
}

export function scrollToTop() {
    window.scrollTo({ top: 0, behavior: "smooth" });
}
