// Map module of _PickYourSpot. The svg map from the server holds its places as elements with the
// class "seat", the spot id as id and its name as data-ref; a place taken by someone else has the
// class "booked". Places with the same y are one row, in the order of their x.

let _component = null;
let _scale = 1;

function seats() {
    return Array.from(document.querySelectorAll('#svg-container .seat'));
}

function seat(id) {
    return seats().find(place => place.id === id);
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
    const x = place => parseFloat(place.getAttribute('x'));
    const rows = new Map();
    seats().forEach(place => {
        const y = place.getAttribute('y');
        rows.set(y, [...(rows.get(y) || []), place]);
    });
    const gaps = [];
    rows.forEach(row => {
        row.sort((a, b) => x(a) - x(b));
        for (let i = 1; i < row.length - 1; i++) {
            if (!isTaken(row[i]) && isTaken(row[i - 1]) && isTaken(row[i + 1])) {
                gaps.push({ id: row[i].id, ref: row[i].dataset.ref });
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
                _component.invokeMethodAsync('OnSeatClicked', place.id, place.dataset.ref);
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
    return singleGaps(place => place.classList.contains('booked') || selectedIds.includes(place.id));
}
