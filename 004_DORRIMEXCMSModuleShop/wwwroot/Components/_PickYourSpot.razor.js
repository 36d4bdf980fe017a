// Map module of _PickYourSpot. The svg map from the server holds its places as elements with the
// class "seat", data-id (the spot id) and data-ref, grouped in rows (<g class="row">, places in
// document order). A place taken by someone else has the class "booked".

let _component = null;
let _scale = 1;

function seats() {
    return Array.from(document.querySelectorAll('#svg-container .seat'));
}

function seat(id) {
    return document.querySelector(`#svg-container .seat[data-id="${id}"]`);
}

function map() {
    return document.querySelector('#svg-container .map-container svg');
}

function applyScale() {
    const svg = map();
    if (svg) {
        svg.style.transformOrigin = '0 0';
        svg.style.transform = `scale(${_scale})`;
    }
}

// A free place whose neighbours on both sides of its row are taken.
function singleGaps(isTaken) {
    const gaps = [];
    document.querySelectorAll('#svg-container .row').forEach(row => {
        const places = Array.from(row.querySelectorAll('.seat'));
        for (let i = 1; i < places.length - 1; i++) {
            if (!isTaken(places[i]) && isTaken(places[i - 1]) && isTaken(places[i + 1])) {
                gaps.push({ id: places[i].dataset.id, ref: places[i].dataset.ref });
            }
        }
    });
    return gaps;
}

export function start(component) {
    _component = component;
}

export function initMap() {
    const svg = map();
    if (!svg) {
        return -1;
    }
    const places = seats();
    if (places.length === 0) {
        return -2;
    }
    places.forEach(place => {
        place.addEventListener('click', () => {
            if (!place.classList.contains('booked')) {
                _component.invokeMethodAsync('OnSeatClicked', place.dataset.id, place.dataset.ref);
            }
        });
    });
    _scale = 1;
    applyScale();
    return 0;
}

export function addSeatClass(id, className) {
    seat(id)?.classList.add(className);
}

export function removeSeatClass(id, className) {
    seat(id)?.classList.remove(className);
}

export function removeAllInvalidSpotMarkers() {
    seats().forEach(place => place.classList.remove('invalid'));
}

export function zoomIn() {
    _scale = Math.min(_scale * 1.25, 4);
    applyScale();
}

export function zoomOut() {
    _scale = Math.max(_scale / 1.25, 0.5);
    applyScale();
}

export function centerOnMap() {
    _scale = 1;
    applyScale();
    const container = document.querySelector('#svg-container .map-container');
    if (container) {
        container.scrollTo(0, 0);
    }
}

export function findFirstSingleGap() {
    const gaps = singleGaps(place => place.classList.contains('booked') || place.classList.contains('selected'));
    return gaps.length > 0 ? gaps[0] : null;
}

export function checkForGapsAtSelectionEnd(selectedIds) {
    return singleGaps(place => place.classList.contains('booked') || selectedIds.includes(place.dataset.id));
}
